/*
 * Provides the OCR window's custom minimise, maximise-toggle and close buttons, passes mouse-wheel
 * input to the image viewer and keeps drags off the text box. Closing asks for confirmation once
 * an image is loaded. Copying recognised text is reported, and for non-VIP users the VIP page is
 * opened and the copy is cancelled.
 */
using CommunityToolkit.Mvvm.Messaging;
using Torlavex.AppBase;
using PictureViewer.Analysis;
using PictureViewer.Controls;
using PictureViewer.Enums;
using PictureViewer.Helper;
using PictureViewer.SharedControl.Views;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using PictureViewer.View;
using PictureViewer.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PictureViewer.Windows
{
    /// <summary>
    /// OcrWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OcrWindow : Window
    {
        public OcrWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Re-activates the owner so focus returns to it after this window closes.
            Owner?.Activate();
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState ^= WindowState.Maximized;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Confirmation is asked only when the view model has an image loaded; with none, the
            // window closes directly.
            if (DataContext is OcrWindowViewModel viewModel && viewModel.ShowImage != null)
            {
                ConfirmDialog c = new ConfirmDialog(this, LanguageHelper.GetValue("TextRecognitionExitTips"));
                if (c.ShowDialog().Value == true)
                {
                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            cimViewer.MouseWheelMove(e);
        }

        private void tbOcrContent_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Marking the preview drag events handled keeps the text box from taking drags itself.
            e.Handled = true;
        }

        private void tbOcrContent_PreviewDragEnter(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        private void TextBox_Copying(object sender, DataObjectCopyingEventArgs e)
        {
            AnalysisReportHelper.Report_OcrCopy();//埋点
            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage("文字识别", "复制内容");
                PayHelper.OpenVIP(PurchaseSetMenu.VIP, "文字识别复制内容", Application.Current.MainWindow);
                // Cancelling the copy command leaves the clipboard unchanged for non-VIP users;
                // VIP users copy normally.
                e.CancelCommand();
            }
        }
    }
}
