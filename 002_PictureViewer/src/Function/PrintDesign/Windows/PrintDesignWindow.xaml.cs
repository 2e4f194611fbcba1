/*
 * Code-behind for a print layout window, tying clicks on a design board to a view model that holds
 * the print list and the selected image. A preview click on the board hit-tests each
 * TransformLayout under it, toggles the adorner on the one clicked and records it as selected.
 * Closing asks for confirmation only when items are queued. Printing is gated on VIP status,
 * reports counts per layout style, then hands the view model to PrintAssistant. Selecting a
 * single-page item or checking the single radio button shows adorners on the board's layouts after
 * a short delay.
 */
using Torlavex.AppBase;
using PictureViewer.Analysis;
using PictureViewer.Controls.TransformLayout;
using PictureViewer.Enums;
using PictureViewer.Function.PrintDesign.Helper;
using PictureViewer.Function.PrintDesign.Model;
using PictureViewer.Function.PrintDesign.ViewModel;
using PictureViewer.Helper;
using PictureViewer.SharedControl.Views;
using PictureViewer.Tool.Help;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PictureViewer.Function.PrintDesign.Windows
{
    /// <summary>
    /// PrintDesignWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrintDesignWindow : Window
    {
        /// <summary>
        /// Cached once in the constructor; it is null if DataContext is not a PrintDesignViewModel
        /// at that moment.
        /// </summary>
        private PrintDesignViewModel dataContext;
        public PrintDesignWindow()
        {
            InitializeComponent();
            // Removing before adding keeps the handler attached at most once.
            DesignBoard.PreviewMouseLeftButtonDown -= DesignBoard_PreviewMouseLeftButtonDown;
            DesignBoard.PreviewMouseLeftButtonDown += DesignBoard_PreviewMouseLeftButtonDown;
            // Read after InitializeComponent so a DataContext set in XAML is already in place.
            dataContext = this.DataContext as PrintDesignViewModel;
        }

        private void DesignBoard_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                var allLayouts = VisualHelper.FindChildrenOfType<TransformLayout>(border);
                bool hasSelected = false;
                foreach (var layout in allLayouts)
                {
                    // The position is taken relative to each layout, so the hit test runs in that
                    // layout's own coordinates; a non-null result means the click landed on it.
                    Point point = e.GetPosition(layout);
                    var hit = VisualTreeHelper.HitTest(layout, point);
                    if (hit != null)
                    {
                        // A second click on the same layout hides its adorner again, yet it still
                        // becomes CurrentSelectedImage; if several layouts are hit, the last one
                        // enumerated wins.
                        layout.IsShowAdorner = !layout.IsShowAdorner;
                        this.dataContext.CurrentSelectedImage = layout;
                        hasSelected = true;
                    }
                    else
                    {
                        // Layouts not under the click lose their adorner, so at most the clicked
                        // ones show it.
                        layout.IsShowAdorner = false;
                    }
                }

                // A click on empty board space clears the selection.
                if (!hasSelected)
                {
                    this.dataContext.CurrentSelectedImage = null;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With a null view model or an empty PrintList the window closes without asking.
            if (dataContext != null && dataContext.PrintList.Count > 0)
            {
                ConfirmDialog dialog = new ConfirmDialog(this, LanguageHelper.GetValue("PrintExitTips"));
                if (dialog.ShowDialog().Value)
                {
                    this.Close();
                }
            }
            else
            {
                this.Close();
            }
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            // XOR on the Maximized bit: Normal (0) becomes Maximized (2), and Maximized (2)
            // becomes Normal (0).
            this.WindowState ^= WindowState.Maximized;
        }

        private void Button_Test_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Print_Button_Click(object sender, RoutedEventArgs e)
        {
            // Non-VIP users are sent to the purchase page and nothing is printed.
            if (!AppManager.Current.Account.User.IsVip)
            {
                //打开VIP页
                AnalysisReportHelper.Report_OpenVipPage("打印", "");
                PayHelper.OpenVIP(PurchaseSetMenu.VIP, "打印", Application.Current.MainWindow);
                return;
            }

            // Null models and styles other than these three are counted nowhere.
            int normalCount = 0;
            int idcardCount = 0;
            int idphotoCount = 0;
            if (dataContext != null && dataContext.PrintList.Count > 0)
            {
                foreach (var model in dataContext.PrintList)
                {
                    if (model != null && model.ImageLayoutStyle == ImageLayoutStyle.PERPAGE1)
                    {
                        normalCount++;
                    }
                    else if (model != null && model.ImageLayoutStyle == ImageLayoutStyle.IDCARD)
                    {
                        idcardCount++;
                    }
                    else if (model != null && model.ImageLayoutStyle == ImageLayoutStyle.IDPHOTO)
                    {
                        idphotoCount++;
                    }
                }

                // Each style is reported only when present; for example two PERPAGE1 items and one
                // IDCARD item give two reports, with counts 2 and 1.
                if (normalCount > 0)
                {
                    AnalysisReportHelper.Report_Print("单页单张排版打印", normalCount);
                }

                if (idcardCount > 0)
                {
                    AnalysisReportHelper.Report_Print("身份证排版打印", idcardCount);
                }

                if (idphotoCount > 0)
                {
                    AnalysisReportHelper.Report_Print("证件照排版打印", idphotoCount);
                }

                // Printing only happens when PrintList has at least one item.
                PrintAssistant printAssistant = new PrintAssistant();
                printAssistant.Print(this, dataContext);
            }
        }

        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without a current print item the board is left as it is.
            if (dataContext.CurrentPrintItem == null)
            {
                return;
            }

            if (dataContext.CurrentPrintItem.ImageLayoutStyle == ImageLayoutStyle.PERPAGE1)
            {
                Border border = this.FindName("DesignBoard") as Border;
                //选中之后,设置单张图片的边框线
                Task.Run(() =>
                {
                    // The 50 ms wait runs on a thread-pool thread so the UI is not blocked; the
                    // visual-tree search is then marshalled back through Dispatcher.Invoke,
                    // because visuals must be touched on the UI thread.
                    Task.Delay(50).Wait();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var alllayout = VisualHelper.FindChildrenOfType<TransformLayout>(border);
                        foreach (var layout in alllayout)
                        {
                            // Setting false and then toggling always ends at true, so every layout
                            // shows its adorner, and CurrentSelectedImage ends as the last layout
                            // found.
                            layout.IsShowAdorner = false;
                            layout.IsShowAdorner = !layout.IsShowAdorner;
                            dataContext.CurrentSelectedImage = layout;
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Same delayed pass as the single-page branch of listbox_SelectionChanged, but run without
        /// checking the current item's layout style.
        /// </summary>
        private void SINGLE_RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            Border border = this.FindName("DesignBoard") as Border;
            //选中之后,设置单张图片的边框线
            Task.Run(() =>
            {
                Task.Delay(50).Wait();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    var alllayout = VisualHelper.FindChildrenOfType<TransformLayout>(border);
                    foreach (var layout in alllayout)
                    {
                        layout.IsShowAdorner = false;
                        layout.IsShowAdorner = !layout.IsShowAdorner;
                        dataContext.CurrentSelectedImage = layout;
                    }
                });
            });
        }
    }
}
