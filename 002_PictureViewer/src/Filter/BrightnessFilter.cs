using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// Brighter by a fifth.
    /// </summary>
    public class BrightnessFilter : IImageFilter
    {
        public void Processing(MagickImage image)
        {
            image.BrightnessContrast(new Percentage(20), new Percentage(0));
        }
    }
}
