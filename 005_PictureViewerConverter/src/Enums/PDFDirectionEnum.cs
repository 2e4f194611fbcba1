/*
 * Page orientation for PDF output; each Description attribute holds the Chinese label, landscape
 * or portrait.
 */
using System.ComponentModel;

namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// PDF页面方向
    /// </summary>
    public enum PDFDirectionEnum
    {
        [Description("横向")]
        Transverse,
        [Description("纵向")]
        Portrait
    }
}
