/*
 * Page size choices for PDF output; OriginalSize, labelled as the original image size, is zero.
 */
using System.ComponentModel;

namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// PDF大小
    /// </summary>
    public enum PDFSizeEnum
    {
        [Description("原图大小")]
        OriginalSize,
        [Description("A4")]
        A4,
        [Description("A3")]
        A3,
    }
}
