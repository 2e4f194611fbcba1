using PictureViewer.PrintManager.PrintSettings;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps;

namespace PictureViewer.PrintManager.Internal
{
    /// <summary>
    /// Turns page pictures and dialog settings into a print job on a print queue.
    /// </summary>
    public static class PrintJob
    {
        /// <summary>
        /// The queue's own ticket with the settings applied, checked by the printer.
        /// </summary>
        public static PrintTicket CreateTicket(PrintQueue queue, PrintDialogSettings settings, Size pageSize, int copies)
        {
            PrintTicket ticket = queue.UserPrintTicket ?? queue.DefaultPrintTicket;
            ticket = ticket.Clone();
            ticket.PageOrientation = settings.Layout == PrintSettings.PageOrientation.LANDSCAPE ? System.Printing.PageOrientation.Landscape : System.Printing.PageOrientation.Portrait;
            ticket.OutputColor = settings.Color == PageColor.GRAYSCALE ? OutputColor.Grayscale : OutputColor.Color;
            ticket.OutputQuality = OutputQuality.High;
            ticket.PagesPerSheet = 1;
            ticket.PagesPerSheetDirection = PagesPerSheetDirection.BottomRight;
            ticket.Duplexing = settings.DoubleSided == DoubleSided.LONG_EDGE ? Duplexing.TwoSidedLongEdge
                : settings.DoubleSided == DoubleSided.SHORT_EDGE ? Duplexing.TwoSidedShortEdge : Duplexing.OneSided;
            ticket.CopyCount = copies;
            PageMediaSizeName mediaName = (PageMediaSizeName)(settings.PageSize + 1);
            // The media size is given portrait, whatever the orientation.
            ticket.PageMediaSize = settings.PageType == PageType.Custom
                ? new PageMediaSize(mediaName, System.Math.Min(pageSize.Width, pageSize.Height), System.Math.Max(pageSize.Width, pageSize.Height))
                : new PageMediaSize(mediaName);
            return queue.MergeAndValidatePrintTicket(queue.UserPrintTicket ?? queue.DefaultPrintTicket, ticket).ValidatedPrintTicket;
        }

        /// <summary>
        /// One fixed page of pageSize (1/96 inch) a picture, each picture filling its page.
        /// </summary>
        public static FixedDocument CreateDocument(IEnumerable<ImageSource> pictures, Size pageSize)
        {
            FixedDocument document = new FixedDocument();
            document.DocumentPaginator.PageSize = pageSize;
            foreach (ImageSource picture in pictures)
            {
                FixedPage page = new FixedPage { Width = pageSize.Width, Height = pageSize.Height, Background = Brushes.White };
                page.Children.Add(new Image { Source = picture, Width = pageSize.Width, Height = pageSize.Height, Stretch = Stretch.Fill });
                PageContent content = new PageContent();
                ((System.Windows.Markup.IAddChild)content).AddChild(page);
                document.Pages.Add(content);
            }
            return document;
        }

        /// <summary>
        /// Paper in 1/96 inch (PaperSize is in 1/100 inch): A4 is 793.92 x 1122.24.
        /// </summary>
        public static Size ToPageSize(System.Drawing.Printing.PaperSize paper)
        {
            return new Size(paper.Width * 96 / 100.0, paper.Height * 96 / 100.0);
        }

        public static void Print(PrintQueue queue, PrintTicket ticket, FixedDocument document)
        {
            XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(queue);
            writer.Write(document, ticket);
        }
    }
}
