/*
 * Uses ImageMagick's oil-paint effect at its default radius, changing the image in place.
 */
using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// Oil painting.
    /// </summary>
    public class OilPaintFilter : IImageFilter
    {
        public void Processing(MagickImage image)
        {
            image.OilPaint();
        }
    }
}
