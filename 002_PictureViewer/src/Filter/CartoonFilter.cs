using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// Flat colour areas: each channel posterized to a few levels.
    /// </summary>
    public class CartoonFilter : IImageFilter
    {
        public void Processing(MagickImage image)
        {
            image.Posterize(4);
        }
    }
}
