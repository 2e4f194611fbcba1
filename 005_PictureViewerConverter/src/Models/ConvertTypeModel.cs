using PictureViewer.Converter.Enums;
using System.Windows.Controls;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// One page of the converter window: its label, icons and control.
    /// </summary>
    public class ConvertTypeModel
    {
        public string ConvertTyepDesc { get; set; }
        public ConvertTypeEnum ConvertType { get; set; }
        public string TypeImagePathUncheck { get; set; }
        public string TypeImagePath { get; set; }
        public UserControl ConvertControl { get; set; }
    }
}
