using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// Pencil sketch: sketched, then in grey like pencil on paper.
    /// </summary>
    public class SketchFilter : IImageFilter
    {
        public void Processing(MagickImage image)
        {
            image.Sketch();
            image.Grayscale();
        }
    }
}
