/*
 * Prints a print-design view model. It configures a print dialog from the model's printer, paper
 * size, orientation and grayscale choice. Then, through the callback passed to the dialog, it
 * renders every item in PrintList to a page image and hands the resulting document to the dialog.
 * The document takes its size from the same paper and orientation the dialog defaults to, and has
 * zero margin.
 */
using PictureViewer.Function.PrintDesign.ViewModel;
using PictureViewer.PrintManager;
using PictureViewer.PrintManager.Helpers;
using PictureViewer.PrintManager.Internal;
using PictureViewer.PrintManager.PrintDialog;
using PictureViewer.PrintManager.PrintSettings;
using System.Windows;
using System.Windows.Media;


namespace PictureViewer.Function.PrintDesign.Helper
{
    public class PrintAssistant
    {
        public void Print(DependencyObject window, PrintDesignViewModel vm)
        {
            PrintDialog printDialog = InitializePrintDialog(window, vm);
            printDialog.ShowDialog(() =>
            {
                // Pages are generated inside the callback given to ShowDialog, not before the
                // dialog is shown, so rendering happens whenever the dialog invokes it.
                printDialog.Document = GenerateDocument(vm);
            });
        }

        private PrintDocument GenerateDocument(PrintDesignViewModel vm)
        {
            // The 600 passed here is the same constant the pixel-to-millimetre converter divides
            // by, so the two stay tied together.
            PrintDocument printDocument = new PrintDocument()
                .SetSizeByPaperSize(vm.SelectedPaperSize, vm.IsLandScape, 600);

            printDocument.DocumentMargin = 0;

            foreach (var designModel in vm.PrintList)
            {
                // CurrentPrintItem is set before each item's control is rendered, and it is left
                // on the last item once the loop ends.
                vm.CurrentPrintItem = designModel;
                PrintPage printPage = new PrintPage();
                // Each page is the item's DesignControl rendered to an image at the full document
                // size, with the grayscale flag applied. The cast throws if the control is not a
                // FrameworkElement.
                printPage.Content = UiHelper.GeneratePageContentToImgage((FrameworkElement)designModel.DesignControl, printDocument.DocumentSize.Width, printDocument.DocumentSize.Height, printDocument.DocumentMargin, vm.IsGrayscaleMode);

                printDocument.Pages.Add(printPage);
            }
            return printDocument;
        }

        private PrintDialog InitializePrintDialog(DependencyObject window, PrintDesignViewModel vm)
        {
            PrintDialog printDialog = new PrintDialog
            {
                Title = "打印预览",
                Icon = null,
                Topmost = false,
                ShowInTaskbar = true,
                ResizeMode = ResizeMode.CanResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,

                PrinterName = vm.SelectedPrinter,
                isGrayMode = vm.IsGrayscaleMode,
                SelectedPaperSize = vm.SelectedPaperSize,
                AllowPagesOption = false,
                AllowPagesPerSheetOption = false,
                AllowPageOrderOption = true,
                AllowScaleOption = true,
                AllowDoubleSidedOption = true,
                AllowAddNewPrinterButton = false,
                AllowPrinterPreferencesButton = true,

                DefaultSettings = new PrintDialogSettings
                {
                    Layout = vm.IsLandScape ? PageOrientation.LANDSCAPE : PageOrientation.PORTRAIT,
                    Color = vm.IsGrayscaleMode ? PageColor.GRAYSCALE : PageColor.COLOR,
                    Quality = PageQuality.HIGH,
                    PagesPerSheet = PagesPerSheet.ONE,
                    PageOrder = PageOrder.TOP_TO_BOTTOM,
                    DoubleSided = DoubleSided.NONE,
                    PageSize = PageSize.A4,//默认一般都是A4的参数
                    PageType = PageType.Custom
                }
            };

            // 匹配默认尺寸
            string printer = vm.SelectedPrinter; 

            // Paper size is stored in hundredths of an inch. For example, 827 x 1169 gives about
            // 210.06 x 296.93 mm for the printer's media lookup.
            double w = (vm.SelectedPaperSize.Width * 25.4 / 100);
            double h = (vm.SelectedPaperSize.Height * 25.4 / 100);
            System.Printing.PageMediaSizeName? match = PrinterHelper.MatchSizeToPageMediaName(printer, w, h);
            if (match != null)
            {
                // The matched media name minus one is cast to PageSize, so the two enumerations
                // must keep that one-step offset. With no match, the A4 default stays.
                printDialog.DefaultSettings.PageSize = (PageSize)(match - 1);//将纸名匹配参数
            }
              
            return printDialog;
        }

    }
}
