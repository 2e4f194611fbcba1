using PictureViewer.Converter.Enums;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// An option of the page and its display text.
    /// </summary>
    public class ImageQualityModel
    {
        public ImageQualityEnum ImageQuality { get; set; }
        public string ImageQualityDesc { get; set; }
    }
}
