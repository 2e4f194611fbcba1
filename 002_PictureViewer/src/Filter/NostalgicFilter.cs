/*
 * Recolours the image it is given to sepia through ImageMagick, in place, returning nothing.
 */
using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// Nostalgic: sepia tone.
    /// </summary>
    public class NostalgicFilter : IImageFilter
    {
        public void Processing(MagickImage image)
        {
            image.SepiaTone();
        }
    }
}
