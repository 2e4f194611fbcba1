/*
 * Page margin choices for PDF output; each Description gives the Chinese label: no, narrow or wide
 * margins.
 */
using System.ComponentModel;

namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// PDF页边距
    /// </summary>
    public enum PDFMarginsEnum
    {
        [Description("无边距")]
        NoMargins,
        [Description("窄边距")]
        NarrowMargin,
        [Description("宽边距")]
        WideMargin
    }
}
