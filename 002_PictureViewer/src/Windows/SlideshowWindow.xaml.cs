/*
 * A slideshow window that closes on Escape or its close button. It shows its control grid only
 * while the mouse is near the bottom edge.
 */
using System.Windows;
using System.Windows.Input;

namespace PictureViewer.Windows
{
    /// <summary>
    /// SlideshowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SlideshowWindow : Window
    {
        public SlideshowWindow()
        {
            InitializeComponent();

            this.KeyDown += SlideshowWindow_KeyDown;
        }

        private void SlideshowWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void window_MouseMove(object sender, MouseEventArgs e)
        {
            // The grid shows only in the lowest tenth of the window: with ActualHeight 800 the
            // threshold is 720, so Y 750 shows it and Y 400 hides it. Hidden keeps the grid's
            // layout space reserved.
            if (e.GetPosition(this).Y >= this.ActualHeight * 9 / 10)
            {
                grid.Visibility = Visibility.Visible;
            }
            else
            {
                grid.Visibility = Visibility.Hidden;
            }
        }
    }
}
