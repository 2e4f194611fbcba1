namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// A common picture size in pixels, e.g. an ID photo.
    /// </summary>
    public class CommonSizeModel
    {
        public string SizeName { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
