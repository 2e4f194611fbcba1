/*
 * A plain settings holder; the PDF conversion methods read its size, direction and margins.
 */
using PictureViewer.Converter.Enums;
using System;

namespace PictureViewer.Converter.Models
{
    public class ToPdfSettingsModel
    {
        public PDFSizeEnum PDFSize { get; set; }
        public PDFDirectionEnum PDFDirection { get; set; }
        public PDFMarginsEnum PDFMargins { get; set; }
        public ImageMergeOrientationEnum ImageMergeOrientationEnum { get; set; }
    }
}
