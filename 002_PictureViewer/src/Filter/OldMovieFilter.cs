using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// Old film: grey with grain.
    /// </summary>
    public class OldMovieFilter : IImageFilter
    {
        public void Processing(MagickImage image)
        {
            image.Grayscale();
            image.AddNoise(NoiseType.Gaussian);
        }
    }
}
