using System;
using System.Linq;
using System.Printing;

namespace PictureViewer.PrintManager.Helpers
{
    public static class PrinterHelper
    {
        /// <summary>
        /// The local or connected print queue with this name (as PrinterSettings lists it), else
        /// the default queue.
        /// </summary>
        public static PrintQueue GetPrintQueue(string printerName)
        {
            LocalPrintServer server = new LocalPrintServer();
            PrintQueue queue = server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections })
                .FirstOrDefault(q => q.FullName == printerName || q.Name == printerName);
            return queue ?? LocalPrintServer.GetDefaultPrintQueue();
        }

        /// <summary>
        /// The printer's paper name whose size is within 2 mm of width x height (either way
        /// round), or null when it offers none.
        /// </summary>
        public static PageMediaSizeName? MatchSizeToPageMediaName(string printerName, double widthMm, double heightMm)
        {
            PrintQueue queue = GetPrintQueue(printerName);
            foreach (PageMediaSize size in queue.GetPrintCapabilities().PageMediaSizeCapability)
            {
                if (size.PageMediaSizeName == null || size.Width == null || size.Height == null)
                {
                    continue;
                }
                // PageMediaSize is in 1/96 inch.
                double w = size.Width.Value * 25.4 / 96;
                double h = size.Height.Value * 25.4 / 96;
                if ((Math.Abs(w - widthMm) < 2 && Math.Abs(h - heightMm) < 2) || (Math.Abs(w - heightMm) < 2 && Math.Abs(h - widthMm) < 2))
                {
                    return size.PageMediaSizeName;
                }
            }
            return null;
        }
    }
}
