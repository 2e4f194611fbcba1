/*
 * Reads picture data for other code: the pixel size of an image file, found by loading the file
 * fully with ImageMagick, and the PNG bytes of a WPF bitmap.
 */
using ImageMagick;
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PictureViewer.Converter.Helper
{
    public static class GetImageInfoHelper
    {
        public static Tuple<int, int> GetImageSize(string path)
        {
            using var image = new MagickImage(path);
            return Tuple.Create((int)image.Width, (int)image.Height);
        }

        /// <summary>
        /// Only BitmapSource values can be encoded. Null throws ArgumentNullException, and any
        /// other kind of ImageSource throws ArgumentException. The result is a single-frame PNG.
        /// </summary>
        public static byte[] ImageSourceToByteArray(ImageSource imageSource)
        {
            if (imageSource == null)
            {
                throw new ArgumentNullException(nameof(imageSource));
            }

            if (imageSource is BitmapSource bitmapSource)
            {
                using var memoryStream = new MemoryStream();
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                encoder.Save(memoryStream);
                return memoryStream.ToArray();
            }
            else
            {
                throw new ArgumentException("ImageSource must be of type BitmapSource.", nameof(imageSource));
            }
        }
    }
}
