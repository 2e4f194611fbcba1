using ImageMagick;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PictureViewer.EditPicture.Helper
{
    public static class LoadFromImageSourceHelper
    {
        /// <summary>
        /// Encodes the bitmap as PNG and reads it back as a MagickImage.
        /// </summary>
        public static MagickImage LoadFromImageSource(ImageSource imageSource)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)imageSource));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Position = 0;
                return new MagickImage(stream);
            }
        }
    }
}
