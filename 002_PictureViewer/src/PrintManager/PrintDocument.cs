using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows;

namespace PictureViewer.PrintManager
{
    /// <summary>
    /// The pages to print. DocumentSize is the paper's shape with its long side given to
    /// SetSizeByPaperSize, in the units the page contents are drawn in.
    /// </summary>
    public class PrintDocument
    {
        public double DocumentMargin { get; set; }

        public Size DocumentSize { get; set; }

        public List<PrintPage> Pages { get; } = new List<PrintPage>();

        /// <summary>
        /// PaperSize is in hundredths of an inch; only its ratio is used. A4 (827 x 1169) with a
        /// long side of 600 gives 424.5 x 600 in portrait and 600 x 424.5 in landscape.
        /// </summary>
        public PrintDocument SetSizeByPaperSize(PaperSize paperSize, bool isLandScape, double longSide)
        {
            double shortSide = longSide * Math.Min(paperSize.Width, paperSize.Height) / Math.Max(paperSize.Width, paperSize.Height);
            DocumentSize = isLandScape ? new Size(longSide, shortSide) : new Size(shortSide, longSide);
            return this;
        }
    }

    /// <summary>
    /// One printed page: a picture of the whole page.
    /// </summary>
    public class PrintPage
    {
        public System.Windows.Media.ImageSource Content { get; set; }
    }
}
