// Stand-in for ToBitmapSource of Magick.NET.SystemWindowsMedia, which no registry serves.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImageMagick
{
    public static class BitmapSourceExtensions
    {
        /// <summary>
        /// The image as a frozen 32-bit BGRA bitmap.
        /// </summary>
        public static BitmapSource ToBitmapSource(this IMagickImage<byte> image)
        {
            int width = (int)image.Width;
            int height = (int)image.Height;
            using var pixels = image.GetPixels();
            byte[] data = pixels.ToByteArray(PixelMapping.BGRA);
            var source = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, data, width * 4);
            source.Freeze();
            return source;
        }
    }
}
