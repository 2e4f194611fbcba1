/*
 * Shows and removes a temporary control, such as LoadingControl, on the UI thread; Show and Hide
 * can be called from any thread, and their Tasks finish once the dispatcher has made the change.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.Controls.Loading
{
    /// <summary>
    /// 承载临时控件（如加载动画）的容器：Show 放入一个新控件，Hide 移除。
    /// </summary>
    public class DispatcherContainer : ContentControl
    {
        public Task Show<T>(object dataContext) where T : FrameworkElement, new()
        {
            return Dispatcher.InvokeAsync(() => Content = new T { DataContext = dataContext }).Task;
        }

        public Task Hide()
        {
            return Dispatcher.InvokeAsync(() => Content = null).Task;
        }
    }

    /// <summary>
    /// 加载中提示。
    /// </summary>
    public class LoadingControl : ProgressBar
    {
        public LoadingControl()
        {
            // Indeterminate, so it animates without a progress value.
            IsIndeterminate = true;
        }
    }
}
