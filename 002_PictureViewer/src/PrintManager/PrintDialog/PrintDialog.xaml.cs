/*
 * Print preview window. ShowDialog(Action) first runs the callback that fills Document, then binds
 * its pages, the printer name and the double-sided choice. The print button reads the copies and
 * the double-sided choice into DefaultSettings. It turns SelectedPaperSize into a page in 1/96
 * inch, in the chosen orientation, and builds a ticket from the queue named by PrinterName. It
 * then writes one fixed page per preview page. PrinterName, SelectedPaperSize and DefaultSettings
 * must be set before the user prints.
 */
using PictureViewer.PrintManager.Helpers;
using PictureViewer.PrintManager.Internal;
using PictureViewer.PrintManager.PrintSettings;
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Windows;

namespace PictureViewer.PrintManager.PrintDialog
{
    /// <summary>
    /// Print preview: shows the document's pages and prints them to PrinterName with
    /// DefaultSettings, the copies and the double-sided choice.
    /// </summary>
    public partial class PrintDialog : Window
    {
        public PrintDialog()
        {
            InitializeComponent();
        }

        public string PrinterName { get; set; }

        public bool isGrayMode { get; set; }

        /// <summary>
        /// The paper printed on, in hundredths of an inch.
        /// </summary>
        public PaperSize SelectedPaperSize { get; set; }

        public bool AllowPagesOption { get; set; }

        public bool AllowPagesPerSheetOption { get; set; }

        public bool AllowPageOrderOption { get; set; }

        public bool AllowScaleOption { get; set; }

        public bool AllowDoubleSidedOption { get; set; }

        public bool AllowAddNewPrinterButton { get; set; }

        public bool AllowPrinterPreferencesButton { get; set; }

        public PrintDialogSettings DefaultSettings { get; set; } = new PrintDialogSettings();

        public PrintDocument Document { get; set; }

        /// <summary>
        /// Runs loadDocument, which sets Document, then shows its pages until the user prints or
        /// cancels.
        /// </summary>
        public bool? ShowDialog(Action loadDocument)
        {
            // Must run first, since the next lines read Document and its Pages.
            loadDocument?.Invoke();
            PrinterText.Text = PrinterName;
            PagesView.ItemsSource = Document?.Pages;
            DoubleSidedPanel.Visibility = AllowDoubleSidedOption ? Visibility.Visible : Visibility.Collapsed;
            DoubleSidedBox.ItemsSource = Enum.GetValues(typeof(DoubleSided));
            DoubleSidedBox.SelectedItem = DefaultSettings.DoubleSided;
            return ShowDialog();
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            // Without a document or a paper nothing is printed and the dialog stays open.
            if (Document == null || SelectedPaperSize == null)
            {
                return;
            }
            // Text such as "abc", "0" or "-3" becomes one copy.
            if (!int.TryParse(CopiesBox.Text, out int copies) || copies < 1)
            {
                copies = 1;
            }
            DefaultSettings.DoubleSided = (DoubleSided)DoubleSidedBox.SelectedItem;
            // Gray mode only ever forces grayscale; otherwise Color keeps whatever the caller set.
            if (isGrayMode)
            {
                DefaultSettings.Color = PageColor.GRAYSCALE;
            }

            // Paper in 1/96 inch, turned to the chosen orientation: A4 is 793.92 x 1122.24 upright.
            Size paper = PrintJob.ToPageSize(SelectedPaperSize);
            double w = paper.Width;
            double h = paper.Height;
            bool landscape = DefaultSettings.Layout == PrintSettings.PageOrientation.LANDSCAPE;
            // In landscape, A4's upright 793.92 x 1122.24 becomes 1122.24 x 793.92.
            Size pageSize = landscape ? new Size(Math.Max(w, h), Math.Min(w, h)) : new Size(Math.Min(w, h), Math.Max(w, h));

            PrintQueue queue = PrinterHelper.GetPrintQueue(PrinterName);
            PrintTicket ticket = PrintJob.CreateTicket(queue, DefaultSettings, pageSize, copies);
            // Each preview page's picture is stretched to fill a whole page of pageSize.
            PrintJob.Print(queue, ticket, PrintJob.CreateDocument(Document.Pages.Select(p => p.Content), pageSize));
            // Setting DialogResult closes the window, and ShowDialog returns true.
            DialogResult = true;
        }
    }
}
