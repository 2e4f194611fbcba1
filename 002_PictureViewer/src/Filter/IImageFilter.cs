using ImageMagick;

namespace PictureViewer.Filter
{
    /// <summary>
    /// A preset filter of the edit page; it changes the image in place.
    /// </summary>
    public interface IImageFilter
    {
        void Processing(MagickImage image);
    }
}
