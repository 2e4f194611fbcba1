using PictureViewer.Converter.Enums;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// An option of the page and its display text.
    /// </summary>
    public class CompressionTypeModel
    {
        public CompressionTypeEnum CompressionType { get; set; }
        public string CompressionTypeDesc { get; set; }
    }
}
