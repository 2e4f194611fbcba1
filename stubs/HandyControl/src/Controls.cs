// Stand-in for the HandyControl WPF control library: the panels, dialog host, growl toasts and
// message box that the program calls, in their plainest working WPF form.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using HandyControl.Data;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Data
{
    public class GrowlInfo
    {
        public string Message { get; set; }

        /// <summary>Seconds before the toast closes.</summary>
        public int WaitTime { get; set; } = 6;

        public bool ShowDateTime { get; set; } = true;

        public string Token { get; set; }
    }
}

namespace HandyControl.Controls
{
    public class SimpleStackPanel : StackPanel
    {
    }

    public class TransitioningContentControl : ContentControl
    {
    }

    /// <summary>
    /// A dialog shown over the active window; it closes with <see cref="Close"/>.
    /// </summary>
    public class Dialog : ContentControl
    {
        private Window _host;

        public event EventHandler Closed;

        public static Dialog Show<T>(string token = "") where T : new() => Show(new T(), token);

        /// <summary>
        /// The token is ignored and the content gets a borderless window of its own, unlike
        /// HandyControl, which places the dialog over the active window or in the container
        /// registered for the token.
        /// </summary>
        public static Dialog Show(object content, string token = "")
        {
            var dialog = new Dialog { Content = content };
            var owner = ActiveWindow();
            dialog._host = new Window
            {
                Content = dialog,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                Owner = owner,
            };
            dialog._host.Closed += (s, e) => dialog.Closed?.Invoke(dialog, EventArgs.Empty);
            dialog._host.Show();
            return dialog;
        }

        public void Close() => _host?.Close();

        internal static Window ActiveWindow()
        {
            var app = Application.Current;
            return app?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app?.MainWindow;
        }
    }

    /// <summary>
    /// Short notices in a small window that closes by itself.
    /// </summary>
    public static class Growl
    {
        public static void Info(string message, string token = "") => Show(new GrowlInfo { Message = message, Token = token });

        public static void Error(string message, string token = "") => Show(new GrowlInfo { Message = message, Token = token });

        public static void Warning(string message, string token = "") => Show(new GrowlInfo { Message = message, Token = token });

        public static void Warning(GrowlInfo info) => Show(info);

        /// <summary>
        /// Info, Error and Warning look alike and Token is ignored, so each notice opens its own
        /// topmost window, unlike HandyControl, which shows typed toasts with icons in a panel
        /// chosen by the token.
        /// </summary>
        private static void Show(GrowlInfo info)
        {
            // Like HandyControl, callers on any thread are served on the UI thread.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => Show(info));
                return;
            }
            var text = info.ShowDateTime ? $"{DateTime.Now:T}  {info.Message}" : info.Message;
            var owner = Dialog.ActiveWindow();
            var window = new Window
            {
                Content = new TextBlock { Text = text, Margin = new Thickness(16), TextWrapping = TextWrapping.Wrap, MaxWidth = 320 },
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                ShowInTaskbar = false,
                Topmost = true,
                Owner = owner,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(info.WaitTime) };
            timer.Tick += (s, e) => { timer.Stop(); window.Close(); };
            window.Show();
            timer.Start();
        }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
            => System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);
    }
}
