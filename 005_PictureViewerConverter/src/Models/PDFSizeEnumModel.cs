using PictureViewer.Converter.Enums;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// An option of the page and its display text.
    /// </summary>
    public class PDFSizeEnumModel
    {
        public PDFSizeEnum PDFSize { get; set; }
        public string PDFSizeDesc { get; set; }
    }
}
