using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// Natural tones: the levels stretched to the full range.
    /// </summary>
    public class NaturalFilter : IImageFilter
    {
        public void Processing(MagickImage image)
        {
            image.AutoLevel();
        }
    }
}
