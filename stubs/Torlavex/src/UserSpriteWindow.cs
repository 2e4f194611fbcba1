// Stand-in for the maker's sprite window (Torlavex.AppBase.UserSpriteWindow): one small borderless
// topmost window showing an element near the bottom-right of the work area.
using System.Windows;

namespace Torlavex.AppBase
{
    public class UserSpriteWindow
    {
        private static UserSpriteWindow _instance;

        public static UserSpriteWindow Instance => _instance ?? (_instance = new UserSpriteWindow());

        // Kept as object so the class loads where WPF is missing.
        private object _window;

        /// <summary>Shows the element; x and y are the distances from the right and bottom of the work area.</summary>
        public void Show(FrameworkElement element, double x, double y)
        {
            CloseWindow();
            var window = new Window
            {
                Content = element,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                AllowsTransparency = true,
                Background = System.Windows.Media.Brushes.Transparent,
                ShowInTaskbar = false,
                Topmost = true,
                SizeToContent = SizeToContent.WidthAndHeight,
            };
            window.Loaded += (s, e) =>
            {
                window.Left = SystemParameters.WorkArea.Right - window.ActualWidth - x;
                window.Top = SystemParameters.WorkArea.Bottom - window.ActualHeight - y;
            };
            _window = window;
            window.Show();
        }

        public void CloseWindow()
        {
            (_window as Window)?.Close();
            _window = null;
        }
    }
}
