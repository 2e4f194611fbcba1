using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// Polaroid: the picture in a white instant-photo frame.
    /// </summary>
    public class PolaroidFilter : IImageFilter
    {
        public void Processing(MagickImage image)
        {
            image.BorderColor = MagickColors.White;
            image.Border(new Percentage(5));
        }
    }
}
