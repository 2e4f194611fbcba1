/*
 * Shows short notices as small borderless topmost windows that close themselves. ToastOptions
 * carries the look and timing. The one-argument Show fills in defaults and picks the active
 * window; the full Show builds the icon and text, centres the toast on its owner or the screen,
 * and a DispatcherTimer closes it. Both create windows and a timer, so they must run on the UI
 * thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PictureViewer.Enums;

namespace PictureViewer.View.Toast
{
    public class ToastOptions
    {
        public ToastIcons Icon { get; set; }

        public Brush Background { get; set; }

        public Brush Foreground { get; set; }

        public ToastLocation Location { get; set; }

        /// <summary>显示时长（毫秒）</summary>
        public int Time { get; set; }

        public double IconSize { get; set; }

        public double FontSize { get; set; }
    }

    /// <summary>
    /// 在窗口中央短暂显示的提示，到时自动关闭。
    /// </summary>
    public class ToastView : Window
    {
        /// <summary>
        /// Indexed by the ToastIcons value as an int, so this order must follow that enum, and a
        /// value past the last entry throws.
        /// </summary>
        private static readonly string[] IconGlyphs = { "", "ⓘ", "⚠", "✖" };

        /// <summary>
        /// 在当前活动窗口（没有则主窗口）中央显示两秒。
        /// </summary>
        public static void Show(string content)
        {
            var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
            Show(owner, content, new ToastOptions
            {
                Icon = ToastIcons.Information,
                Background = Brushes.Black,
                Foreground = Brushes.White,
                Time = 2000,
                IconSize = 30,
                FontSize = 14,
            });
        }

        /// <summary>
        /// owner 为窗口或窗口中的元素；提示显示在其所在窗口的中央。
        /// </summary>
        public static void Show(FrameworkElement element, string content, ToastOptions options)
        {
            // A null or detached element leaves owner null, which centres the toast on the screen.
            var owner = element as Window ?? (element != null ? Window.GetWindow(element) : null);
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(16, 10, 16, 10) };
            if (options.Icon != ToastIcons.None)
            {
                panel.Children.Add(new TextBlock { Text = IconGlyphs[(int)options.Icon], FontSize = options.IconSize, Foreground = options.Foreground, Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center });
            }
            panel.Children.Add(new TextBlock { Text = content, FontSize = options.FontSize, Foreground = options.Foreground, VerticalAlignment = VerticalAlignment.Center });
            var toast = new ToastView
            {
                Content = panel,
                Background = options.Background,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
            };
            // Setting Owner to a window that was never shown throws, so an owner that is not
            // visible falls back to centring on the screen.
            if (owner != null && owner.IsVisible)
            {
                toast.Owner = owner;
                toast.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                toast.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(options.Time) };
            // The timer stops on its first tick, so the toast closes once, Time milliseconds after
            // timer.Start.
            timer.Tick += (s, e) => { timer.Stop(); toast.Close(); };
            // The timer starts only after Show, so the time counts from when the toast appears.
            toast.Show();
            timer.Start();
        }
    }
}
