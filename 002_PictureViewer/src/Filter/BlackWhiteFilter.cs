using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// Black and white: grey levels only.
    /// </summary>
    public class BlackWhiteFilter : IImageFilter
    {
        public void Processing(MagickImage image)
        {
            image.Grayscale();
        }
    }
}
