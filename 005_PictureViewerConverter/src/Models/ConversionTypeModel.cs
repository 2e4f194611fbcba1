using PictureViewer.Converter.Enums;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// An option of the page and its display text.
    /// </summary>
    public class ConversionTypeModel
    {
        public ConversionModeEnum ConversionMode { get; set; }
        public string ConversionDesc { get; set; }
    }
}
