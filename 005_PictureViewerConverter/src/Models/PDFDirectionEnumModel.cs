using PictureViewer.Converter.Enums;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// An option of the page and its display text.
    /// </summary>
    public class PDFDirectionEnumModel
    {
        public PDFDirectionEnum PDFDirection { get; set; }
        public string PDFDirectionEnumDesc { get; set; }
    }
}
