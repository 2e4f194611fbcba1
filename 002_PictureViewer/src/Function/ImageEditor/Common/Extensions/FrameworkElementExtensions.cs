using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PictureViewer.Function.ImageEditor.Common.Extensions
{
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Renders the element at width x height pixels (96 DPI) into a PNG file.
        /// </summary>
        public static void SaveAsPng(this FrameworkElement element, string fileName, int width, int height)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(Render(element, width, height)));
            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Puts the element, as it is shown, on the clipboard as an image.
        /// </summary>
        public static void CopyToClipboard(this FrameworkElement element)
        {
            Clipboard.SetImage(Render(element, (int)element.ActualWidth, (int)element.ActualHeight));
        }

        private static BitmapSource Render(FrameworkElement element, int width, int height)
        {
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            return bitmap;
        }
    }
}
