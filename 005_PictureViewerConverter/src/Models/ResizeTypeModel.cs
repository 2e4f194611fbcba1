using PictureViewer.Converter.Enums;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// An option of the page and its display text.
    /// </summary>
    public class ResizeTypeModel
    {
        public ResizeTypeEnum ResizeType { get; set; }
        public string ResizeTypeDesc { get; set; }
    }
}
