using Microsoft.Win32;
using PictureViewer.Helper;
using PictureViewer.PrintManager.Helpers;
using PictureViewer.PrintManager.Internal;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using System;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Torlavex.UI.Mvvm;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// The advanced printing window: a page per picture, each picture placed on a white page of
    /// the chosen paper's shape, printed on the chosen printer and paper in the chosen copies.
    /// </summary>
    public class AdvancedPrintingWindowViewModel : UIVm
    {
        /// <summary>
        /// The white page's long side on screen.
        /// </summary>
        private const double PageLongSide = 600;

        private string imagePath;
        private PrintImageModel selectedItem;
        private string selectPrinter;
        private PaperSize selectPaperSize;
        private int printCount = 1;
        private double pageWidth = PageLongSide;
        private double pageHeight = PageLongSide;

        public AdvancedPrintingWindowViewModel()
        {
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                PrinterList.Add(printer);
            }
            // The system default printer, else the first one.
            string defaultPrinter = new PrinterSettings().PrinterName;
            SelectPrinter = PrinterList.Contains(defaultPrinter) ? defaultPrinter : PrinterList.FirstOrDefault();
        }

        public ObservableCollection<PrintImageModel> PrintList { get; } = new ObservableCollection<PrintImageModel>();

        public ObservableCollection<string> PrinterList { get; } = new ObservableCollection<string>();

        public ObservableCollection<PaperSize> PaperSizeList { get; } = new ObservableCollection<PaperSize>();

        /// <summary>
        /// The picture the window was opened with; setting it adds the picture.
        /// </summary>
        public string ImagePath
        {
            get => imagePath;
            set
            {
                SetValue(ref imagePath, value);
                AddImage(value);
            }
        }

        public PrintImageModel SelectedItem
        {
            get => selectedItem;
            set => SetValue(ref selectedItem, value);
        }

        /// <summary>
        /// Changing the printer reloads its papers and keeps A4 when it has one.
        /// </summary>
        public string SelectPrinter
        {
            get => selectPrinter;
            set
            {
                SetValue(ref selectPrinter, value);
                PaperSizeList.Clear();
                PrinterSettings settings = new PrinterSettings { PrinterName = value };
                if (settings.IsValid)
                {
                    foreach (PaperSize paperSize in settings.PaperSizes)
                    {
                        PaperSizeList.Add(paperSize);
                    }
                }
                SelectPaperSize = PaperSizeList.FirstOrDefault(x => x.Kind == PaperKind.A4) ?? PaperSizeList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Changing the paper reshapes the page and fits every picture to it again.
        /// </summary>
        public PaperSize SelectPaperSize
        {
            get => selectPaperSize;
            set
            {
                SetValue(ref selectPaperSize, value);
                if (value == null || value.Width <= 0 || value.Height <= 0)
                {
                    return;
                }
                // A4 (827 x 1169) gives a 424.5 x 600 page.
                double max = Math.Max(value.Width, value.Height);
                PageWidth = PageLongSide * value.Width / max;
                PageHeight = PageLongSide * value.Height / max;
                foreach (var item in PrintList)
                {
                    FitToPage(item);
                }
                // The pages read the places once, so they are built again.
                CollectionViewSource.GetDefaultView(PrintList).Refresh();
            }
        }

        public int PrintCount
        {
            get => printCount;
            set => SetValue(ref printCount, value);
        }

        public double PageWidth
        {
            get => pageWidth;
            set => SetValue(ref pageWidth, value);
        }

        public double PageHeight
        {
            get => pageHeight;
            set => SetValue(ref pageHeight, value);
        }

        public UICommand AddPictureCommand => new UICommand(AddPicture);

        public UICommand<PrintImageModel> RemovePictureCommand => new UICommand<PrintImageModel>(RemovePicture);

        public UICommand PrintCommand => new UICommand(Print);

        private void AddPicture()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = LanguageHelper.GetValue("SelectPicture");
            ofd.Filter = "Image File|*" + string.Join(";*", SetAssoicateService.extension);
            ofd.Multiselect = true;
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == true)
            {
                foreach (var path in ofd.FileNames)
                {
                    AddImage(path);
                }
            }
        }

        private void AddImage(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            var imageSource = ImageSourceHelper.GetImageSourceFromPath(path);
            if (imageSource == null)
            {
                return;
            }
            var item = new PrintImageModel { ImagePath = path, ImageSource = imageSource };
            FitToPage(item);
            PrintList.Add(item);
            SelectedItem = item;
        }

        private void RemovePicture(PrintImageModel item)
        {
            PrintList.Remove(item);
        }

        /// <summary>
        /// Places the whole picture in the middle of the page, as large as it fits.
        /// </summary>
        private void FitToPage(PrintImageModel item)
        {
            double scale = Math.Min(PageWidth / item.ImageSource.Width, PageHeight / item.ImageSource.Height);
            item.PictureWidth = item.ImageSource.Width * scale;
            item.PictureHeight = item.ImageSource.Height * scale;
            item.PictureCanvasLeft = (PageWidth - item.PictureWidth) / 2;
            item.PictureCanvasTop = (PageHeight - item.PictureHeight) / 2;
        }

        /// <summary>
        /// A page of the paper's size per picture, each picture where the user placed it, scaled
        /// from the page on screen to the paper.
        /// </summary>
        private void Print()
        {
            if (PrintList.Count == 0 || SelectPaperSize == null)
            {
                return;
            }
            Size paper = PrintJob.ToPageSize(SelectPaperSize);
            double scale = paper.Width / PageWidth;
            var pages = PrintList.Select(item => (ImageSource)new DrawingImage(new DrawingGroup
            {
                Children =
                {
                    new GeometryDrawing(Brushes.White, null, new RectangleGeometry(new Rect(paper))),
                    new ImageDrawing(item.ImageSource, new Rect(item.PictureCanvasLeft * scale, item.PictureCanvasTop * scale, item.PictureWidth * scale, item.PictureHeight * scale)),
                },
            }));

            PrintQueue queue = PrinterHelper.GetPrintQueue(SelectPrinter);
            PrintTicket ticket = queue.DefaultPrintTicket.Clone();
            ticket.CopyCount = Math.Max(1, PrintCount);
            ticket.PageMediaSize = new PageMediaSize(paper.Width, paper.Height);
            ticket = queue.MergeAndValidatePrintTicket(queue.DefaultPrintTicket, ticket).ValidatedPrintTicket;
            PrintJob.Print(queue, ticket, PrintJob.CreateDocument(pages, paper));
        }
    }
}
