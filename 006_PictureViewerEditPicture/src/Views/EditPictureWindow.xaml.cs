/*
 * Runs the picture-editing window. On Loaded it hands its three canvas layers to the shared
 * EditLayerService singleton, reads its view model from DataContext and sets screen-capture
 * exclusion by the current account's VIP flag. That exclusion is set again each time the app-wide
 * UserChanged event fires. The public SelectedIndexChanged delegate lets other code switch the
 * mode list by EditPictureType. Title-bar handlers report analytics events and change the window
 * state, and closing asks for confirmation while the view model holds AI image items.
 */
using PictureViewer.Analysis;
using PictureViewer.EditPicture.Controls;
using PictureViewer.EditPicture.Enums;
using PictureViewer.EditPicture.Service;
using PictureViewer.EditPicture.ViewModels;
using PictureViewer.SharedControl.Views;
using PictureViewer.Tool.Help;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
namespace PictureViewer.EditPicture.Views
{
    /// <summary>
    ///EditPictureWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditPictureWindow : Window
    {
        /// <summary>
        /// WDA_EXCLUDEFROMCAPTURE标志
        /// </summary>
        private const uint WDA_EXCLUDEFROMCAPTURE = 0x00000011;
        /// <summary>
        /// Passed for VIP users to lift any capture exclusion.
        /// </summary>
        private const uint WDA_NONE = 0x00000000;
        /// <summary>
        /// A public field, so any caller can invoke it to move listboxMode or replace the handler
        /// set in the constructor.
        /// </summary>
        public Action<EditPictureType> SelectedIndexChanged;

        /// <summary>
        /// Null until Loaded runs, and null afterwards too if DataContext is not an
        /// EditPictureWindowViewModel.
        /// </summary>
        EditPictureWindowViewModel editPictureWindowViewModel;

        public EditPictureWindow()
        {
            InitializeComponent();
            // Layer hand-off and the capture setting wait for Loaded, by which time named elements
            // exist and the window handle is created.
            this.Loaded += EditPictureWindow_Loaded;
            SelectedIndexChanged = SelectedIndexChangedHandler;
            Torlavex.AppBase.AppManager.Current.Account.UserChanged+=Account_UserChanged;
        }

        private void Account_UserChanged(object sender, EventArgs e)
        {
            // Re-evaluating on every user change lets a VIP change or account switch take effect
            // on an already open window.
            SetShotScreenEanble();

        }

        private void SetShotScreenEanble()
        {
            // VIP users get WDA_NONE so the window can be captured; all other users get
            // WDA_EXCLUDEFROMCAPTURE.
            if(Torlavex.AppBase.AppManager.Current.Account.User.IsVip)
            {
                // WindowInteropHelper.Handle is zero until the window's source is initialized, so
                // this only targets the window once that has happened.
                Win32.SetWindowDisplayAffinity(new WindowInteropHelper(this).Handle, WDA_NONE);
            }
            else
            {
                Win32.SetWindowDisplayAffinity(new WindowInteropHelper(this).Handle, WDA_EXCLUDEFROMCAPTURE);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // The app-wide event would otherwise keep the closed window alive and keep calling it.
            Torlavex.AppBase.AppManager.Current.Account.UserChanged -= Account_UserChanged;

            if (this.Owner != null)
            {
                // Activating the owner returns focus to it instead of another application.
                this.Owner.Activate();
            }
        }

        private void EditPictureWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // These are singleton properties, so opening another edit window overwrites the
            // references set here.
            EditLayerService.Instance.TextLayer = cvTextLayer;
            EditLayerService.Instance.DrawLayer = cvDrawLayer;
            EditLayerService.Instance.CropLayer = cvCropLayer;
            SetShotScreenEanble();
            editPictureWindowViewModel = this.DataContext as EditPictureWindowViewModel;

        }

        private void SelectedIndexChangedHandler(EditPictureType type)
        {
            // Indexes must follow the item order in listboxMode, from Cropping at 0 to
            // SpecialEffects at 6; any other value falls back to 0.
            switch (type)
            {
                case EditPictureType.Cropping:
                    listboxMode.SelectedIndex = 0;
                    break;
                case EditPictureType.RemoveWatermark:
                    listboxMode.SelectedIndex = 1;
                    break;
                case EditPictureType.Text:
                    listboxMode.SelectedIndex = 2;
                    break;
                case EditPictureType.Repair:
                    listboxMode.SelectedIndex = 3;
                    break;
                case EditPictureType.Enhancement:
                    listboxMode.SelectedIndex = 4;
                    break;
                case EditPictureType.LosslessAmplification:
                    listboxMode.SelectedIndex = 5;
                    break;
                case EditPictureType.SpecialEffects:
                    listboxMode.SelectedIndex = 6;
                    break;
                default:
                    listboxMode.SelectedIndex = 0;
                    break;
            }
        }

        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            cimViewer.MouseWheelMove(e);
            // Marking the tunnelling event handled keeps the wheel from also reaching elements
            // that would scroll, so only cimViewer reacts.
            e.Handled = true;
        }

        private void WindowClose(object sender, MouseButtonEventArgs e)
        {
            var evm = this.DataContext as EditPictureWindowViewModel;
            // Confirmation is asked only when AI image items exist; if the dialog is cancelled the
            // window stays open and nothing is reported.
            if (evm != null && evm.AIImageItems.Count > 0)
            {
                var confirm = new ConfirmDialog(this, LanguageHelper.GetValue("EditExitTips"));
                if (confirm.ShowDialog() == true)
                {
                    AnalysisReportHelper.Report_General("EditPictureWindowClose");
                    this.Close();
                }
            }
            else
            {
                AnalysisReportHelper.Report_General("EditPictureWindowClose");
                this.Close();
            }
        }

        private void WindowMin(object sender, MouseButtonEventArgs e)
        {
            AnalysisReportHelper.Report_General("EditPictureWindowMin");
            this.WindowState = WindowState.Minimized;
        }

        private void WindowNormal(object sender, MouseButtonEventArgs e)
        {
            AnalysisReportHelper.Report_General("EditPictureWindowNormal");
            this.WindowState = WindowState.Normal;
            // The normal and max buttons swap visibility so only the one for the other state
            // shows.
            normal.Visibility = Visibility.Hidden;
            max.Visibility = Visibility.Visible;
        }

        private void WindowMax(object sender, MouseButtonEventArgs e)
        {
            AnalysisReportHelper.Report_General("EditPictureWindowMax");
            this.WindowState = WindowState.Maximized;
            normal.Visibility = Visibility.Visible;
            max.Visibility = Visibility.Hidden;
        }

        private void ToolEditButton_Click(object sender, RoutedEventArgs e)
        {
            AnalysisReportHelper.Report_General("ToolEditButtonClick");
        }

        private void EditPicture_SourceInitialized(object sender, EventArgs e)
        {
            // SourceInitialized is the first point where the window handle exists, before the
            // window is shown.
            Win32.SetWindowMinMaxInfo(this);
        }

        private void tbImageSizeMode_Checked(object sender, RoutedEventArgs e)
        {
            AnalysisReportHelper.Report_General("EditFitImageToWindow");
            // The viewer is pinned to the scroll viewer's actual size so FitImageToWindow fits
            // against it, then NaN returns it to automatic sizing.
            cimViewer.Width = svImageViewer.ActualWidth;
            cimViewer.Height = svImageViewer.ActualHeight;
            cimViewer.FitImageToWindow();
            cimViewer.Width = double.NaN;
            cimViewer.Height = double.NaN;
        }

        private void tbImageSizeMode_Unchecked(object sender, RoutedEventArgs e)
        {
            AnalysisReportHelper.Report_General("EditRestoreImageSize");
            // Unchecking the toggle undoes the fit and shows the image at its restored size.
            cimViewer.RestoreImageSize();
        }
    }
}
