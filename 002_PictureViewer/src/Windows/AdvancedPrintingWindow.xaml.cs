/*
 * Code-behind for the advanced printing window. It handles the title-bar actions (minimize, toggle
 * maximize and close) and keeps the selected list item scrolled into view. Closing asks for
 * confirmation through a ConfirmDialog only while the DataContext view model still has entries in
 * PrintList. When the window closes, its owner, if one is set, is activated again. A recursive
 * visual-tree search finds a Canvas by name.
 */
using HandyControl.Tools.Extension;
using PictureViewer.SharedControl.Views;
using PictureViewer.Tool.Help;
using PictureViewer.ViewModels;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static System.Net.Mime.MediaTypeNames;

namespace PictureViewer.Windows
{
    /// <summary>
    /// AdvancedPrintingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AdvancedPrintingWindow : Window
    {
        public AdvancedPrintingWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (this.Owner != null)
            {
                this.Owner.Activate(); // 激活主窗口
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // If the DataContext is not this view model, the pattern match fails and the window
            // closes without asking.
            if(this.DataContext is AdvancedPrintingWindowViewModel viewModel && viewModel.PrintList.Count > 0)
            {
                ConfirmDialog confirm = new ConfirmDialog(this, LanguageHelper.GetValue("PrintExitTips"));
                if (confirm.ShowDialog().Value)
                {
                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            listbox.ScrollIntoView(listbox.SelectedItem);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Focus(); // 将焦点设置到整个窗口
        }

        /// <summary>
        /// Depth-first, pre-order search: the parent itself is tested before its children, and each
        /// child subtree is searched in order. The first match in visual-tree order wins, and null
        /// is returned when nothing matches.
        /// </summary>
        public Canvas FindCanvasByName(DependencyObject parent, string name)
        {
            if (parent is Canvas canvas && canvas.Name == name)
            {
                return canvas;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                Canvas result = FindCanvasByName(child, name);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            // XOR toggles the state: Normal (0) ^ Maximized (2) gives Maximized, and Maximized ^
            // Maximized gives Normal again.
            this.WindowState ^= WindowState.Maximized;
        }
    }
}
