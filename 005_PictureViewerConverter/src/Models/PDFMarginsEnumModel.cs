using PictureViewer.Converter.Enums;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// An option of the page and its display text.
    /// </summary>
    public class PDFMarginsEnumModel
    {
        public PDFMarginsEnum PDFMargins { get; set; }
        public string PDFMarginsDesc { get; set; }
    }
}
