// Stand-in for HandyControl's ImageBrowser: a plain window that shows one image.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace HandyControl.Controls
{
    public class ImageBrowser : Window
    {
        public ImageBrowser(Uri uri)
        {
            Title = uri.LocalPath;
            Background = Brushes.Black;
            Content = new Image
            {
                Source = new BitmapImage(uri),
                Stretch = Stretch.Uniform,
            };
        }
    }
}
