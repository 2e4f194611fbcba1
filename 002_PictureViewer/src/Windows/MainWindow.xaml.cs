/*
 * Hosts the main shell window. On construction it adds tray menu items and follows account
 * changes, and on load it sets the invoicing button's visibility, restores saved bounds, registers
 * the navigation host and wires file drops. It also drives the custom window chrome: minimise,
 * maximise toggle, hide-on-close and thumb-based resizing. Bounds and state are written to the
 * local store in OnClosing and read back in SetWindowSizeLocation, with a centred 1160x810 window
 * when the restored rectangle meets no screen. The tray exit item goes through CloseApp_Click,
 * which confirms when known tool windows are open, then CloseApp shows a file-association reminder
 * before closing and ending the process.
 */
using HandyControl.Tools;
using Torlavex.AppBase;
using Torlavex.Models.App;
using PictureViewer.Analysis;
using PictureViewer.Converter.View;
using PictureViewer.Enums;
using PictureViewer.Helper;
using PictureViewer.Interfaces;
using PictureViewer.SharedControl.Views;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using PictureViewer.View;
using PictureViewer.ViewModels;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace PictureViewer.Windows
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // Set before InitializeComponent as the default placement; SetWindowSizeLocation
            // switches it to Manual when usable saved bounds exist.
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            // Lets the invoicing button's visibility follow later user changes; MainWindow_Loaded
            // applies the same rule to the user present at load time.
            AppManager.Current.Account.UserChanged += Account_UserChanged;
            ContentRendered += MainWindow_ContentRendered;
            // 托盘菜单：显示主窗口、退出
            TaskbarIconHelper.Instance.AddMenuItem(LanguageHelper.GetValue("OpenMainWindow"), OpenMainWindow_Click);
            TaskbarIconHelper.Instance.AddMenuItem(LanguageHelper.GetValue("ExitApp"), CloseApp_Click);
        }

        private void MainWindow_ContentRendered(object? sender, EventArgs e)
        {
        }

        private void Account_UserChanged(object? sender, EventArgs e)
        {
            // The button is shown only for VIP users on the Windows or WindowsAutoPlug publish
            // platforms; every other combination collapses it.
            if (AppManager.Current.Account.User.IsVip &&
                (AppManager.Current.AppInfo.Platform == PublishPlatform.Windows ||
                        AppManager.Current.AppInfo.Platform == PublishPlatform.WindowsAutoPlug))
            {
                // Runs through the application dispatcher, so the change to the button happens on
                // the UI thread whichever thread raises UserChanged.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    btnInvoicing.Visibility = Visibility.Visible;
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    btnInvoicing.Visibility = Visibility.Collapsed;
                });
            }
        }

        private void MainWindow_Loaded(object? sender, RoutedEventArgs e)
        {
            if (AppManager.Current.Account.User.IsVip)
            {
                if (AppManager.Current.AppInfo.Platform == PublishPlatform.Windows ||
                        AppManager.Current.AppInfo.Platform == PublishPlatform.WindowsAutoPlug)
                {
                    btnInvoicing.Visibility = Visibility.Visible;
                }
                else
                {
                    btnInvoicing.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                btnInvoicing.Visibility = Visibility.Collapsed;
            }
            // Runs inside Loaded, after the window has its presentation source, which
            // IsOutsideOfScreen needs to map the restored bounds to screen coordinates.
            SetWindowSizeLocation();
            AppManager.Current.Ioc.Resolve<INavigateService>().SetNavigateHost(nv);
            // Both the navigation host and the DragAndDrop element send dropped files to
            // nv_DropDownFile, so a drop on either loads into the current page.
            new DropDownFileIgnoreAdminHelper<MainWindow>(this).AddDropDownFileHandler(nv, nv_DropDownFile);
            new DropDownFileIgnoreAdminHelper<MainWindow>(this).AddDropDownFileHandler(DragAndDrop, nv_DropDownFile);
            (DataContext as MainWindowViewModel)?.LoadedCommand.Execute(null);
        }

        //查看是否有窗口未关闭
        private void CloseApp_Click(object? sender, EventArgs e)
        {
            //判断工具打开状态
            if (Application.Current.Windows.OfType<Window>().Any(w => w.Name == "ConvertMain" || w.Name == "EditPicture" || w.Name == "AdvancedPrinting" || w.Name == "PictureOcr"))
            {
                // Only one message is chosen even when several tool windows are open. The checks
                // run in the order converter, edit, print, OCR, so with both edit and OCR windows
                // open the edit message is shown.
                string tips = string.Empty;
                var convertWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "ConvertMain");
                var editWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "EditPicture");
                var printWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "AdvancedPrinting");
                var ocrWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "PictureOcr");
                if (convertWindow != null)
                {
                    tips = LanguageHelper.GetValue("ConverterExitTips");
                }
                else if (editWindow != null)
                {
                    tips = LanguageHelper.GetValue("EditExitTips");
                }
                else if (printWindow != null)
                {
                    tips = LanguageHelper.GetValue("PrintExitTips");
                }
                else if (ocrWindow != null)
                {
                    tips = LanguageHelper.GetValue("TextRecognitionExitTips");
                }

                ConfirmDialog c = new ConfirmDialog(this, tips);
                // The app closes only on an explicit confirm; otherwise it keeps running with the
                // tool windows open.
                if (c.ShowDialog().Value == true)
                {
                    CloseApp();
                }
            }
            else
            {
                CloseApp();
            }
        }

        private void OpenMainWindow_Click(object? sender, EventArgs e)
        {
            OpenMainWindow();
        }

        private void CloseApp()
        {
            // The association reminder is modal, so the process waits until it is dismissed.
            // Environment.Exit(0) then ends the process whatever other windows are still open.
            ShowFileAssociationsTipDialog();
            Close();
            Environment.Exit(0);

        }
        private void OpenMainWindow()
        {
            // Show brings the window back after WindowClose hid it; a minimised window is also
            // restored to Normal and activated.
            Application.Current.MainWindow.Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
                Activate();
            }
        }
        /// <summary>
        /// 保存窗口位置大小
        /// </summary>
        private void SaveWindowSizeLocation()
        {
            // When TryGet finds no preference, it is created as true and bounds are saved anyway;
            // when it exists and is false, nothing is saved.
            if (AppManager.Current.DataManager.LocalStore.TryGet("IsSaveMianWindowSizeLocation", out bool isSaveMainWindowSizeLocation))
            {
                if (isSaveMainWindowSizeLocation)
                {
                    // RestoreBounds is stored rather than the current size, so a maximised window
                    // still records the normal-state rectangle it returns to.
                    AppManager.Current.DataManager.LocalStore.Set("MianWindowRestoreBounds", RestoreBounds);
                    AppManager.Current.DataManager.LocalStore.Set("MainWindowState", WindowState);
                }
            }
            else
            {
                AppManager.Current.DataManager.LocalStore.Set("IsSaveMianWindowSizeLocation", true);
                AppManager.Current.DataManager.LocalStore.Set("MianWindowRestoreBounds", RestoreBounds);
                AppManager.Current.DataManager.LocalStore.Set("MainWindowState", WindowState);
            }
        }
        /// <summary>
        /// 设置窗口位置大小
        /// </summary>
        private void SetWindowSizeLocation()
        {
            AppManager.Current.DataManager.LocalStore.TryGet("MianWindowRestoreBounds", out Rect savedBounds);
            // Saved bounds are applied only when the X, Width and Height read back are non-zero;
            // otherwise the CenterScreen default from the constructor stays.
            if (savedBounds.X != 0 && savedBounds.X != 0 && savedBounds.Width != 0 && savedBounds.Height != 0)
            {
                AppManager.Current.DataManager.LocalStore.TryGet("MainWindowState", out WindowState savedWindowState);
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = savedBounds.Left;
                Top = savedBounds.Top;
                Width = savedBounds.Width;
                Height = savedBounds.Height;
                // A saved Minimized state is skipped, so the window never opens minimised and
                // keeps its current state instead.
                if (savedWindowState != WindowState.Minimized)
                {
                    WindowState = savedWindowState;
                }
                // A restored rectangle that meets no monitor is replaced by 1160x810 centred on
                // the primary screen. On a 1920x1080 primary screen that gives Left 380 and Top
                // 135.
                if (IsOutsideOfScreen(this))
                {
                    Width = 1160;
                    Height = 810;
                    Left = SystemParameters.PrimaryScreenWidth / 2 - Width / 2;
                    Top = SystemParameters.PrimaryScreenHeight / 2 - Height / 2;
                }
            }
        }
        private bool IsOutsideOfScreen(FrameworkElement target)
        {
            var source = (HwndSource)PresentationSource.FromVisual(target);

            // Without a presentation source the window cannot be mapped to screen coordinates, so
            // it counts as off-screen and the fallback size applies.
            if (source == null)
            {
                return true;
            }
            var targetBounds = GetScreenBounds(target);
            // Checks against each attached screen's bounds; overlapping any single screen is
            // enough for the window to count as visible.
            return !System.Windows.Forms.Screen.AllScreens.Any(x => x.Bounds.IntersectsWith(targetBounds));
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowClose(object sender, MouseButtonEventArgs e)
        {
            // Non-VIP users in the "b" group of the CloseAppOpenVip test are first offered the VIP
            // purchase page, at most once per calendar day as tracked by the TodayOpenVip date.
            if (!AppManager.Current.Account.User.IsVip && AppManager.Current.ABTest.IsRole("CloseAppOpenVip", "b"))
            {
                AppManager.Current.DataManager.LocalStore.TryGet("TodayOpenVip", out DateTime lastTime);
                if (lastTime.Date != DateTime.Today)
                {
                    if (PayHelper.OpenVIP(PurchaseSetMenu.VIP, "关闭", Application.Current.MainWindow))
                    {
                        // The date is stored whatever OpenVIP returns, so dismissing the offer
                        // also suppresses it until the next day.
                        AppManager.Current.DataManager.LocalStore.TrySet("TodayOpenVip", DateTime.Today);
                    }
                    else
                    {
                        AppManager.Current.DataManager.LocalStore.TrySet("TodayOpenVip", DateTime.Today);
                    }
                }
            }
            // The close button only hides the window; the process keeps running and the window can
            // be reopened from the tray menu.
            Hide();
        }

        //关联文件提示框
        private void ShowFileAssociationsTipDialog()
        {
            // Reads the association flag from the current user's registry; a missing key or value
            // falls back to "False", which lets the reminder logic continue.
            var isAssociationOpenStr = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\TorlaVex\\" + TorlaVex.Config.AccountConfig.ProgIdPrefix, "isAssociationOpen", "False")?.ToString() ?? "False";
            var associationJsonStr = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\TorlaVex\\" + TorlaVex.Config.AccountConfig.ProgIdPrefix, "association", string.Empty)?.ToString();
            // The reminder is considered when association is off or no association data is stored.
            if (isAssociationOpenStr.Equals("False") || string.IsNullOrEmpty(associationJsonStr))
            {
                AppManager.Current.DataManager.LocalStore.TryGet("FileAssociationsLastRemindDate", out string lastRemindDate);
                // Shows the reminder when no date is stored or more than three days have passed.
                // For example, a last reminder 2.5 days ago gives TotalDays 2.5, so no dialog is
                // shown.
                if (string.IsNullOrEmpty(lastRemindDate) || (DateTime.Now - Convert.ToDateTime(lastRemindDate)).TotalDays > 3)//3天提醒一次
                {
                    new FileAssociationsTipDialog { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
                }
            }
        }
        /// <summary>
        /// 窗口最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowMin(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 窗口最大化与恢复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowStateChanged(object sender, MouseButtonEventArgs e)
        {
            // XOR with Maximized toggles the state: Normal (0) ^ Maximized (2) gives 2, and
            // applying it again gives 0.
            this.WindowState ^= WindowState.Maximized;
        }

        private void nv_DropDownFile(object sender, DropDownEventArgs e)
        {
            if (nv.Content is FrameworkElement frameworkElement)
            {
                if (frameworkElement.DataContext is IDragViewModel viewModel)
                {
                    // Only the first dropped file is passed on, and only when the current page's
                    // DataContext implements IDragViewModel; other pages ignore drops.
                    viewModel.LoadDragFile(e.Files[0]);
                }
            }
        }
        private void testBtn_Click(object sender, RoutedEventArgs e)
        {
            ConvertMainWindow convertMainWindow = new ConvertMainWindow();
            // Modal, so the main window is blocked until the converter window closes.
            convertMainWindow.ShowDialog();

        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // SourceInitialized is the earliest point at which the window has its native handle.
            Win32.SetWindowMinMaxInfo(this);
        }

        private void imgInfoPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!imgInfoPopup.IsOpen)
            {
                imgInfoPopup.IsOpen = true;
            }
            else
            {
                // When the popup is already open, closing and reopening it makes it open afresh
                // from the panel.
                imgInfoPopup.IsOpen = false;
                imgInfoPopup.IsOpen = true;
            }
        }

        private void imgInfoPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            if (imgInfoPopup.IsOpen)
            {
                imgInfoPopup.IsOpen = false;
            }
            else
            {
                // Mirrors the enter handler: a popup that is already closed is opened and closed
                // again, so it always ends closed.
                imgInfoPopup.IsOpen = true;
                imgInfoPopup.IsOpen = false;
            }
        }

        private void btnConverter_Initialized(object sender, EventArgs e)
        {
            // Detaching the ContextMenu stops it appearing on right-click; the menu opens only
            // through btnConverter_Click.
            btnConverter.ContextMenu = null;
        }

        private void btnConverter_Click(object sender, RoutedEventArgs e)
        {
            converterContextMenu.PlacementTarget = btnConverter;
            converterContextMenu.Placement = PlacementMode.Bottom;
            // The menu opens below the button, shifted 20 units left and 5 up to line it up with
            // the button.
            converterContextMenu.HorizontalOffset = -20;
            converterContextMenu.VerticalOffset = -5;
            converterContextMenu.IsOpen = true;
        }

        private void btnEdit_Initialized(object sender, EventArgs e)
        {
            // As with the converter button, the edit menu opens only through btnEdit_Click.
            btnEdit.ContextMenu = null;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            editContextMenu.PlacementTarget = btnEdit;
            editContextMenu.Placement = PlacementMode.Bottom;
            editContextMenu.HorizontalOffset = -15;
            editContextMenu.VerticalOffset = -5;
            editContextMenu.IsOpen = true;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            //点击关联失败提示框中我没有修改关联操作按钮
            AnalysisReportHelper.Report_General("AssociationOperationNotShowAgain");
        }

        private void btnInvoicing_Click(object sender, RoutedEventArgs e)
        {
            var invoicingWindow = new InvoicingWindow();
            invoicingWindow.ShowDialog();
        }

        private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (sender is Thumb thumb)
            {
                // Each resize thumb carries its edge name in Tag; a thumb without a string Tag is
                // ignored.
                var direction = thumb.Tag as string;
                if (direction != null)
                {
                    AdjustWindow(direction, e.HorizontalChange, e.VerticalChange);
                }
            }
        }
        /// <summary>
        /// Applies a drag delta to copies of the bounds, then checks each dimension against
        /// MinWidth or MinHeight and 90% of the primary screen. A left or top drag moves the origin
        /// by the delta and shrinks the size by the same amount, so the opposite edge stays fixed.
        /// </summary>
        private void AdjustWindow(string direction, double horizontalChange, double verticalChange)
        {
            double newWidth = Width;
            double newHeight = Height;
            double newLeft = Left;
            double newTop = Top;
            double screenWidthLimit = SystemParameters.PrimaryScreenWidth * 0.9;
            // On a 1920x1080 primary screen the caps are 1728 by 972.
            double screenHeightLimit = SystemParameters.PrimaryScreenHeight * 0.9;

            switch (direction)
            {
                case "Left":
                    newWidth -= horizontalChange;
                    newLeft += horizontalChange;
                    break;
                case "Right":
                    newWidth += horizontalChange;
                    break;
                case "Top":
                    newHeight -= verticalChange;
                    newTop += verticalChange;
                    break;
                case "Bottom":
                    newHeight += verticalChange;
                    break;
                case "TopLeft":
                    newWidth -= horizontalChange;
                    newLeft += horizontalChange;
                    newHeight -= verticalChange;
                    newTop += verticalChange;
                    break;
                case "TopRight":
                    newWidth += horizontalChange;
                    newHeight -= verticalChange;
                    newTop += verticalChange;
                    break;
                case "BottomLeft":
                    newWidth -= horizontalChange;
                    newLeft += horizontalChange;
                    newHeight += verticalChange;
                    break;
                case "BottomRight":
                    newWidth += horizontalChange;
                    newHeight += verticalChange;
                    break;
            }

            // 更新窗口的宽度、高度、左上角位置
            if (newWidth >= MinWidth && newWidth <= screenWidthLimit)
            {
                Width = newWidth;
                Left = newLeft;
            }
            else if (newWidth > screenWidthLimit)
            {
                // Only a left-edge drag changes newLeft, so only then is it pushed right by the
                // overshoot. For example, with cap 1728 and newWidth 1750, Left moves 22 right.
                Width = screenWidthLimit;
                // 拖动左边时右边缘保持不动
                Left = newLeft == Left ? newLeft : newLeft + (newWidth - screenWidthLimit);
            }
            if (newHeight >= MinHeight && newHeight <= screenHeightLimit)
            {
                Height = newHeight;
                Top = newTop;
            }
            else if (newHeight > screenHeightLimit)
            {
                Height = screenHeightLimit;
                // Same rule as for width: only a top-edge drag shifts Top by the overshoot beyond
                // the height cap.
                Top = newTop == Top ? newTop : newTop + (newHeight - screenHeightLimit);
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the title area toggles maximise the same way as the maximise button.
            if (e.ClickCount >= 2)
            {
                WindowState ^= WindowState.Maximized;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Runs on every close of this window, including the Close() in CloseApp just before
            // the process exits; hiding via WindowClose does not save.
            SaveWindowSizeLocation();
        }

        private void ShowNewLayout()
        {
            var imageBrush = new ImageBrush();
            // Fills the Original element's background with the bundled PinkBackground.png using
            // UniformToFill, then collapses both Layout1 and Layout2.
            imageBrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/PictureViewer;component/Resources/Img/PinkBackground.png", UriKind.Absolute));
            imageBrush.Stretch = Stretch.UniformToFill;
            imageBrush.TileMode = TileMode.None;
            Original.Background = imageBrush;
            Layout2.Visibility = Visibility.Collapsed;
            Layout1.Visibility = Visibility.Collapsed;
        }
        public void CloseNewLayout()
        {
            
        }

        internal static System.Drawing.Rectangle GetScreenBounds(FrameworkElement visual)
        {
            var bounds = Rect.Empty;
            // Maps all four corners to screen coordinates and unions them, so the result covers
            // the element even when it is transformed.
            bounds.Union(visual.PointToScreen(new System.Windows.Point(0, 0)));
            bounds.Union(visual.PointToScreen(new System.Windows.Point(visual.ActualWidth, 0)));
            bounds.Union(visual.PointToScreen(new System.Windows.Point(0, visual.ActualHeight)));
            bounds.Union(visual.PointToScreen(new System.Windows.Point(visual.ActualWidth, visual.ActualHeight)));
            // Fractional coordinates and sizes are truncated to int to build the Windows Forms
            // rectangle that IsOutsideOfScreen compares with screen bounds.
            return new System.Drawing.Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
        }
    }
}
