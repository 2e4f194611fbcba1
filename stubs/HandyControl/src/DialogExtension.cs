// Stand-in for HandyControl's dialog extensions: hand a view model to the dialog's view and wait
// for the result it reports when it closes.
using System;
using System.Threading.Tasks;
using System.Windows;
using HandyControl.Controls;

namespace HandyControl.Tools.Extension
{
    public interface IDialogResultable<T>
    {
        T Result { get; set; }

        Action CloseAction { get; set; }
    }

    public static class UIElementExtension
    {
        public static void Hide(this UIElement element) => element.Visibility = Visibility.Collapsed;
    }

    public static class DialogExtension
    {
        /// <summary>
        /// Configures the view's DataContext (created when the view has none of that type) and lets
        /// it close the dialog.
        /// </summary>
        public static Dialog Initialize<TContext>(this Dialog dialog, Action<TContext> configure)
        {
            if (dialog.Content is FrameworkElement element)
            {
                if (!(element.DataContext is TContext))
                {
                    element.DataContext = Activator.CreateInstance<TContext>();
                }
                var context = (TContext)element.DataContext;
                configure?.Invoke(context);
            }
            return dialog;
        }

        public static Task<TResult> GetResultAsync<TResult>(this Dialog dialog)
        {
            var tcs = new TaskCompletionSource<TResult>();
            var resultable = (dialog.Content as FrameworkElement)?.DataContext as IDialogResultable<TResult>;
            if (resultable != null)
            {
                resultable.CloseAction = dialog.Close;
            }
            dialog.Closed += (s, e) => tcs.TrySetResult(resultable != null ? resultable.Result : default);
            return tcs.Task;
        }
    }
}
