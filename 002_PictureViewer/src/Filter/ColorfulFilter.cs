using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// Livelier colours: saturation raised by half.
    /// </summary>
    public class ColorfulFilter : IImageFilter
    {
        public void Processing(MagickImage image)
        {
            image.Modulate(new Percentage(100), new Percentage(150));
        }
    }
}
