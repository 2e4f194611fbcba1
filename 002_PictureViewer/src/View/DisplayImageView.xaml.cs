/*
 * Code-behind that forwards the view's events to DisplayImageViewModel. It hands itself over once
 * loaded, reports which thumbnail indices are visible, and sends the mouse wheel either to picture
 * navigation or to the image viewer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PictureViewer.ViewModels;

namespace PictureViewer.View
{
    /// <summary>
    /// DisplayImageView.xaml 的交互逻辑：加载后把自身交给视图模型（LoadedCommand）。
    /// </summary>
    public partial class DisplayImageView : UserControl
    {
        public DisplayImageView()
        {
            InitializeComponent();
        }

        private void DisplayImageView_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as DisplayImageViewModel)?.LoadedCommand.Execute(this);
            // 快捷键绑定在本视图上，加载后取得键盘焦点
            Focus();
        }

        /// <summary>
        /// 缩略图条按项滚动：偏移与可视宽度即可见项的序号范围，交给视图模型加载缩略图。
        /// </summary>
        private void thumbList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // An offset of 5 and a viewport of 7.3 give first 5 and count 9, so indices 5 to 13;
            // the range may run past the last item.
            var first = (int)e.HorizontalOffset;
            var count = (int)Math.Ceiling(e.ViewportWidth) + 1;
            (DataContext as DisplayImageViewModel)?.OnVisibleItemsChanged(Enumerable.Range(first, count).ToList());
        }

        private void FitImage_Click(object sender, RoutedEventArgs e)
        {
            cimViewer.FitImageToWindow();
        }

        private void ActualSize_Click(object sender, RoutedEventArgs e)
        {
            cimViewer.RestoreImageSize();
        }

        private void cimViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // In wheel mode, scrolling up shows the previous picture and scrolling down shows the
            // next.
            if (DataContext is DisplayImageViewModel vm && vm.ScrollWheelMode)
            {
                (e.Delta > 0 ? vm.PreviewPreviousCommand : vm.PreviewNextCommand).Execute(null);
            }
            else
            {
                cimViewer.MouseWheelMove(e);
            }
            // Marked handled in both branches, so parents do not handle the MouseWheel event that
            // follows.
            e.Handled = true;
        }
    }
}
