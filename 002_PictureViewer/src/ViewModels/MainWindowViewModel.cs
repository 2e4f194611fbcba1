/*
 * Backs the main viewer window: it tracks the picture being shown (name, size, format info, date,
 * position in its folder) and turns menu, title-bar, popup and shell right-menu actions into
 * editor, converter, print, AI-drawing and account windows. The shown path arrives through the
 * messenger token "ImagePath", which fills the info properties; tool windows instead read the path
 * from ViewModelLocator.Instance.DispalyImage.showImagePath when they open. Editor, converter,
 * print and AI-drawing windows are looked up by their Name among the application's windows, so an
 * open one is restored and activated instead of created again. Login, payment and the
 * background-layout experiment are only wired up once LoadedCommand runs. WelfarePopup separately
 * arms a one-shot promotion timer, and most actions also send a usage report whose event name
 * tells which entry point was used.
 */
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using HandyControl.Tools.Extension;
using ImageMagick;
using Microsoft.Win32;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.UI;
using Torlavex.UI.Mvvm;
using TorlaVex.Config;
using PictureViewer.Analysis;
using PictureViewer.Controls;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.View;
using PictureViewer.Converter.ViewModel;
using PictureViewer.EditPicture.Enums;
using PictureViewer.EditPicture.ViewModels;
using PictureViewer.EditPicture.Views;
using PictureViewer.Enums;
using PictureViewer.Function.AiDrawing.Common.Helpers;
using PictureViewer.Function.AiDrawing.Mvvm;
using PictureViewer.Function.PrintDesign.ViewModel;
using PictureViewer.Function.PrintDesign.Windows;
using PictureViewer.Helper;
using PictureViewer.Interfaces;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using PictureViewer.View;
using PictureViewer.View.Toast;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace PictureViewer.ViewModels
{
    public class MainWindowViewModel
        : UIVm
    {
         /// <summary>
         /// One-shot delay created by WelfarePopup only when the promotion may show; its first tick
         /// stops it.
         /// </summary>
         private DispatcherTimer WelfareTimer;
        
        private string imageName;
        
		private string imageSize;
        
        private MagickImageInfo imageInfo;
        
        private bool hasImageSource;
        
        /// <summary>
        /// Count of files in the shown picture's folder that match the patterns in suffix, summed
        /// pattern by pattern.
        /// </summary>
        private int fileImageCount;
        
        /// <summary>
        /// 1-based position of the shown picture in that file list, or 0 when the exact path string
        /// is not in it.
        /// </summary>
        private int imageIndex;
        
        private string imageEditDate;

        /// <summary>
        /// Search patterns used only to list sibling pictures for the count and index. Windows
        /// matches file names without regard to case, so the upper-case patterns also find
        /// lower-case extensions.
        /// </summary>
        private string[] suffix = new string[]
        {
            "*.APNG", "*.ART", "*.BPG", "*.BRF", "*.CMYK", "*.CMYKA", "*.CUBE", "*.CUR", "*.CUT", "*.DCM", "*.DDS",
            "*.EXR", "*.GIF", "*.GRAY", "*.HDR", "*.ICO", "*.JNG", "*.JP2", "*.JFIF", "*.JPT", "*.J2C", "*.J2K",
            "*.JPEG", "*.JPG", "*.ORF", "*.ORA", "*.PAM", "*.WEBP", "*.BMP", "*.PCX", "*.TIF", "*.TGA", "*.EXIF",
            "*.FPX", "*.SVG", "*.PSD", "*.PNG", "*.CDR", "*.PCD", "*.DXF", "*.UFO", "*.EPS", "*.AI", "*.HDRI", "*.WMF",
            "*.FLIC", "*.EMF", "*.AVIF"
        };

        private bool isPopupAssociationOpen;
        
        /// <summary>
        /// 关联弹窗是否不再提示
        /// </summary>
        private bool isPopupAssociationShowAnymore;

        /// <summary>
        /// Read once from the signed-in account when the view model is built; it is refreshed on
        /// login, on token refresh and after a completed payment.
        /// </summary>
        private bool isForeverVip = AppManager.Current.Account.User.IsPermanentVip;
        public bool IsForeverVip
        {
            get => isForeverVip;
            set => SetValue(ref isForeverVip, value);
        }
        public string ImageName
        {
            get => imageName;
            set => SetValue(ref imageName, value);
        }

        public string ImageSize
        {
            get => imageSize;
            set => SetValue(ref imageSize, value);
        }

    
        public MagickImageInfo ImageInfo
        {
            get => imageInfo;
            set => SetValue(ref imageInfo, value);
        }

        public bool HasImageSource
        {
            get => hasImageSource;
            set => SetValue(ref hasImageSource, value);
        }
        public int FileImageCount
        {
            get => fileImageCount;
            set => SetValue(ref fileImageCount, value);
        }
        public int ImageIndex
        {
            get => imageIndex;
            set => SetValue(ref imageIndex, value);
        }

        public string ImageEditDate
        {
            get => imageEditDate;
            set => SetValue(ref imageEditDate, value);
        }
        
        public bool IsPopupAssociationOpen
        {
            get => isPopupAssociationOpen;
            set => SetValue(ref isPopupAssociationOpen, value);
        }

        public bool IsPopupAssociationShowAnymore
        {
            get => isPopupAssociationShowAnymore;
            set => SetValue(ref isPopupAssociationShowAnymore, value);
        }

        private bool _settingPopup;
        public bool SettingPopup
        {
            get => _settingPopup;
            set => SetValue(ref _settingPopup, value);
        }

        /// <summary>
        /// Starts expanded; the constructor replaces it with the remembered value when one is
        /// stored.
        /// </summary>
        private bool _sidebarStatus = true;

        public bool SidebarStatus
        {
            get => _sidebarStatus;
            // Writes to the local store before SetValue, so every assignment is saved, even one
            // that leaves the value unchanged.
            set
            {
                // 侧边栏记忆
                AppManager.Current.DataManager.LocalStore.Set("SidebarStatus", value);
                SetValue(ref _sidebarStatus, value);
            }
        }
        /// <summary>
        /// Initial background is the pink image with the brush's default stretch; ShowNewLayout
        /// later builds a new brush with UniformToFill instead.
        /// </summary>
        private Brush originalbackground = new ImageBrush() { ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/PictureViewer;component/Resources/Img/PinkBackground.png", UriKind.Absolute)) }; // 初始背景颜色

        public Brush OriginalBackground
        {
            get { return originalbackground; }
            set { originalbackground = value; OnPropertiesChanged(nameof(OriginalBackground)); }
        }
        private bool layoutvisibility = false;
        public bool LayoutVisibility
        {
            get { return layoutvisibility; }
            set { layoutvisibility = value; OnPropertiesChanged(nameof(LayoutVisibility)); }
        }

        public ICommand LoadedCommand { get; private set; }
        public ICommand EditCommand { get; private set; }

        public ICommand EvaluateCommand { get; set; }
        public ICommand OpenGoodsWindowCommand { get; set; }
        public ICommand ShowAccountCommand { get; set; }
        public ICommand MoreCommand { get; set; }
        public ICommand OpenLogWindowCommand { get; set; }
        public ICommand OpenAdvancedPrintingCommand { get; set; }
        public ICommand OpenAIDrawCommand { get; set; }
        public ICommand OpenMassiveMaterialCommand { get; set; }

        public ICommand EditPictureCommand { get; private set; }
        public ICommand TitleBarEditPictureCommand { get; private set; }
        public ICommand OpenConvertWindowCommand { get; set; }
        public ICommand TitleBarOpenConvertWindowCommand { get; set; }
        public ICommand PopupOpenConvertWindowCommand { get; set; }

        public ICommand OpenImagePathCommand { get; private set; }
        public ICommand OpenImageCommand { get; private set; }
        public ICommand AssociationOperationCommand { get; private set; }
        public ICommand ContactCommand { get; private set; }
        public ICommand InvoicingCommand { get; private set; }
        public ICommand SettingPageCommand { get; private set; }
        public ICommand OpenPrintDesignCommand { get; private set; }
        public Action RightMenuStartupAction { get; }

        private readonly INavigateService _navigateService;
        private EditPictureWindow editPictureWindow;

        /// <summary>
        /// Builds every command, hooks the app-wide integral and toast actions and the "ImagePath"
        /// message, then restores the sidebar state. navigateService is what OpenImage uses to
        /// switch between the CAD view and the normal picture view.
        /// </summary>
        public MainWindowViewModel(INavigateService navigateService)
        {
            // 推迟至队列末尾执行, 保证加载速度
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                // Runs once rendering is queued; either uninstall argument keeps the main window
                // out of the taskbar and hidden.
                if (Environment.GetCommandLineArgs().Any(x => x.Equals("UninstallVIP") || x.Equals("--uninstall-act")))
                {
                    Application.Current.MainWindow.ShowInTaskbar = false;
                    Application.Current.MainWindow.Hide();
                }
            }), DispatcherPriority.Render);

            // Posted at ContextIdle by TorlavexApp once the first launch's file is loaded, so the
            // editing and batch windows it opens get the main window as owner and the picture.
            // Only the first matching argument is acted on,
            // in the order of this chain. Matches are exact and case-sensitive.
            // "|ImageCompression" and "|BatchCompression" both open Compress, and "|ModifyTheSize"
            // and "|BatchModification" both open Resize.
            RightMenuStartupAction = new Action(() =>
            {
                string[] args = Environment.GetCommandLineArgs();
                if (args.Any(x => x.Equals("|Print")))
                {
                    OpenAdvancedPrintingCommandHandler();
                }
                else if (args.Any(x => x.Equals("|ImageCompression")))
                {
                    RightMenuOpenConvertWindow(ConvertTypeEnum.Compress);
                }
                else if (args.Any(x => x.Equals("|ImageToPDF")))
                {
                    RightMenuOpenConvertWindow(ConvertTypeEnum.ToPdf);
                }
                else if (args.Any(x => x.Equals("|RemovingWatermarks")))
                {
                    RightMenuEditPictureHandler(EditPictureType.RemoveWatermark);
                }
                else if (args.Any(x => x.Equals("|ConvertImageFormats")))
                {
                    RightMenuOpenConvertWindow(ConvertTypeEnum.FormatConversion);
                }
                else if (args.Any(x => x.Equals("|ModifyTheSize")))
                {
                    RightMenuOpenConvertWindow(ConvertTypeEnum.Resize);
                }
                else if (args.Any(x=>x.Equals("|BatchRotation" )))
                {
                    RightMenuOpenConvertWindow(ConvertTypeEnum.Rotate);
                }
                else if (args.Any(x => x.Equals("|BatchModification")))
                {
                    RightMenuOpenConvertWindow(ConvertTypeEnum.Resize);
                }
                else if (args.Any(x => x.Equals("|BatchRenaming")))
                {
                    RightMenuOpenConvertWindow(ConvertTypeEnum.Rename);
                }
                else if (args.Any(x => x.Equals("|BatchAddWatermarks")))
                {
                    RightMenuOpenConvertWindow(ConvertTypeEnum.Watermark);
                }
                else if (args.Any(x => x.Equals("|BatchCompression")))
                {
                    RightMenuOpenConvertWindow(ConvertTypeEnum.Compress);
                }

            });

            this.LoadedCommand = new UICommand(this.Loaded);
            this.EditCommand = new UICommand(this.EditCommandHandler);
            this.MoreCommand = new UICommand<Popup>(this.MoreCommandHandler);
            this.EvaluateCommand = new UICommand(this.EvaluateCommandHandler);
            this.OpenGoodsWindowCommand = new UICommand(this.OpenGoodsWindowCommandHandler);
            this.ShowAccountCommand = new UICommand(this.ShowAccountCommandHandler);
            this.EditPictureCommand = new UICommand<EditPictureType>(FirstMenuEditPictureHandler);
            this.TitleBarEditPictureCommand = new UICommand<EditPictureType>(TitleBarEditPictureHandler);
            this.OpenConvertWindowCommand = new UICommand<ConvertTypeEnum>(OpenConvertWindow);
            this.OpenImagePathCommand = new UICommand<string>(this.OpenImagePath);
            this.AssociationOperationCommand = new UICommand<string>(this.AssociationOperation);
            this.OpenImageCommand = new UICommand(OpenImage);
            OpenPrintDesignCommand = new UICommand(OpenPrintDesignWindow);
            TitleBarOpenConvertWindowCommand = new UICommand<ConvertTypeEnum>(TitleBarOpenConvertWindow);
            PopupOpenConvertWindowCommand = new UICommand<ConvertTypeEnum>(PopupOpenConvertWindow);
            ContactCommand = new RelayCommand(Contact);
            InvoicingCommand = new RelayCommand(Invoicing);
            SettingPageCommand = new RelayCommand(SettingPage);

            OpenLogWindowCommand = new UICommand(() =>
            {
                UIEx.RunOnUI(AppManager.Current.OpenDevWindow);
            });
            _navigateService = navigateService;
            this.OpenAdvancedPrintingCommand = new UICommand(this.OpenAdvancedPrintingCommandHandler);
            this.OpenAIDrawCommand = new UICommand(this.OpenAIDrawCommandHandler);
            this.OpenMassiveMaterialCommand = new UICommand(this.OpenMassiveMaterialCommandHandler);
            // Removing before adding stops this instance from being subscribed twice to the shared
            // static actions; it does not touch handlers added by other instances.
            Tool.Help.Main.OpenIntegralAction -= OpenIntegralAction_Event;
            Tool.Help.Main.OpenIntegralAction += OpenIntegralAction_Event;
            Tool.Help.Main.OpenToastAction -= OpenToastAction_Evnet;
            Tool.Help.Main.OpenToastAction += OpenToastAction_Evnet;
            //初始化时，关联传过来的图片路径
            Messenger.Default.Register<string>(this, "ImagePath", ImagePathChanged);
            //侧边栏记忆的展开 or 折叠
            if (AppManager.Current.DataManager.LocalStore.TryGet("SidebarStatus", out bool result))
            {
                // Goes through the property setter, so the restored value is written back to the
                // local store as well.
                SidebarStatus = result;
            }
        }
        
        private void OpenPrintDesignWindow()
        {
            return;
        }

        /// <summary>
        /// Arms the promotion timer at most once a day for non-VIP users. It returns at once for
        /// VIP users, and for the app-store package when the UI culture is anything but zh-CN.
        /// </summary>
        public void WelfarePopup()
        {
            if(AppManager.Current.Account.User.IsVip || (PackageChannelEnum.AppStoreVersion == AccountConfig.PackageChannel && CultureInfo.CurrentCulture.Name != "zh-CN"))
                return;
            // If no date was stored, time keeps whatever TryGet leaves in its out value, and the
            // today check below compares against that.
            AppManager.Current.DataManager.LocalStore.TryGet("WelfareWindowDate", out DateTime time);
            AppManager.Current.DataManager.LocalStore.TryGet("WelfareNomorePopUp", out bool isNoPopUp);
            // All three must hold: the user is in group "b" of the welfare test, has not chosen to
            // stop the popup, and the stored date is not today. The first tick comes 60 seconds
            // later.
            if (AppManager.Current.ABTest.IsRole("WelfarePopUpTest_0625", "b") && !isNoPopUp && time.Date != DateTime.Today)
            {
                WelfareTimer = new DispatcherTimer();
                WelfareTimer.Tick += WelfareTimer_Tick;
                WelfareTimer.Interval = TimeSpan.FromSeconds(60);
                WelfareTimer.Start();
            }
        }

        /// <summary>
        /// Shows the promotion only if the user is still not a VIP when the minute has passed, then
        /// stops the timer so it fires only once.
        /// </summary>
        private void WelfareTimer_Tick(object sender, EventArgs e)
        {
            if (!AppManager.Current.Account.User.IsVip)
            {
                var currentTime = DateTime.Today;
                // Weekends and times before 09:00 or after 18:00 get the weekend control. A
                // Wednesday at 19:30 gets WelfareWeekendControl, while a Wednesday at 14:00 gets
                // WelfareControl.
                if (currentTime.DayOfWeek == DayOfWeek.Sunday || currentTime.DayOfWeek == DayOfWeek.Saturday || 
                    DateTime.Now > DateTime.Today.AddHours(18) || DateTime.Now < DateTime.Today.AddHours(9))
                {
                    UserSpriteWindow.Instance.Show(new WelfareWeekendControl(), 50, 50);    
                }
                else
                {
                    UserSpriteWindow.Instance.Show(new WelfareControl(), 50, 50);
                }

                // Stores today's date only when a control was actually shown, so a VIP skip still
                // lets a later WelfarePopup call try again today.
                AppManager.Current.DataManager.LocalStore.TrySet("WelfareWindowDate", currentTime);
            }
            // Runs on every path, including the VIP one.
            WelfareTimer.Stop();
        }

        private void SettingPage()
        {
            // Closes the settings popup before the modal dialog, which blocks until the settings
            // window closes; Invoicing and Contact follow the same order.
            SettingPopup = false;
            var settingWindow = new SettingView();
            settingWindow.ShowDialog();
        }

        private void Invoicing()
        {
            SettingPopup = false;
            var invoicingWindow = new InvoicingWindow();
            invoicingWindow.ShowDialog();
        }

        private void Contact()
        {
            SettingPopup=false;
            var contactUsView = new ContactUsView();
            contactUsView.ShowDialog();
        }

        /// <summary>
        /// 文件 -> 打开图片
        /// </summary>
        private void OpenImage()
        {
            // Lets the user pick one file; the choice then decides between the CAD view and the
            // normal picture view.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = LanguageHelper.GetValue("SelectPicture");
            // Two filters, pictures first and CAD second; each entry of the extension arrays gets
            // a "*" in front and the entries are joined with ";".
            openFileDialog.Filter =
                "Image File|*" + string.Join(";*", SetAssoicateService.extension) + "|Cad File|*" + string.Join(";*", SetAssoicateService.cadExtension);
            openFileDialog.FilterIndex = 1;//默认显示第一个过滤器类型（图片文件）
            openFileDialog.Multiselect = false;//是否允许多选
            openFileDialog.RestoreDirectory = true;//如果目录存在，还原目录
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    // Switches to the white background before navigating, so an opened file never
                    // shows over the experiment background.
                    CloseNewLayout();
                    // The extension is upper-cased before the lookup, so "Plan.dwg" and "PLAN.DWG"
                    // take the same branch if the CAD list holds upper-case entries.
                    if (SetAssoicateService.cadExtension.Contains(System.IO.Path.GetExtension(openFileDialog.FileName).ToUpper()))
                    {
                        _navigateService.NavigateTo("PictureViewer.View.CADImageView", openFileDialog.FileName);
                    }
                    else
                    {
                        _navigateService.NavigateTo("PictureViewer.View.DisplayImageView", openFileDialog.FileName);
                    }
                    // Reached only if navigation returned without throwing, so the report records
                    // a successful open.
                    AnalysisReportHelper.Report_OpenImage(System.IO.Path.GetExtension(openFileDialog.FileName), true);
                }
                catch (MagickException)
                {
                    // Only ImageMagick errors are caught here; any other exception from navigation
                    // leaves this method.
                    AnalysisReportHelper.Report_OpenImage(System.IO.Path.GetExtension(openFileDialog.FileName), false);
                    HandyControl.Controls.Growl.Error(LanguageHelper.GetValue("FileNotValid"));
                }
            }
        }
        /// <summary>
        /// Handles the file-association popup buttons: it reports the choice, saves the "don't show
        /// again" flag, and on "Confirm" marks association as done in a per-user registry value.
        /// </summary>
        private void AssociationOperation(string operation)
        {
            AnalysisReportHelper.Report_AssociationGuideOperation(operation);
            // Only a true flag is saved, so unticking the box later does not clear a value stored
            // earlier.
            if (IsPopupAssociationShowAnymore)
            {
                AppManager.Current.DataManager.LocalStore.Set("IsPopupAssociationShowAnymore", IsPopupAssociationShowAnymore);
            }
            if (operation.Equals("Confirm"))
            {
                //记录用户操作，如果是确认关联，则设置注册表，本次打开程序不再弹出关联弹窗
                Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\TorlaVex\\PictureViewer", "isAssociationOpen", true);
            }
            // The popup closes for every operation string, not only "Confirm".
            this.IsPopupAssociationOpen = false;
        }

        private void OpenImagePath(string fullName)
        {
            AnalysisReportHelper.Report_OpenImagePath(fullName);
            // Rebuilds the path from its folder and file name and quotes it, so Explorer opens the
            // folder with the file selected even when the path has spaces.
            Process.Start("Explorer", "/select,\"" + Path.GetDirectoryName(fullName) + "\\" + Path.GetFileName(fullName) + "\"");
        }

        /// <summary>
        /// Receives the path sent under the "ImagePath" token. A null or empty path only clears
        /// HasImageSource; otherwise the folder is listed and every info property is refilled.
        /// </summary>
        private void ImagePathChanged(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
            {
                HasImageSource = false;
                return;
            }
            HasImageSource = true;

            string directoryName = Path.GetDirectoryName(imagePath);
            List<string> imageFiles = new List<string>();
            foreach (var item in suffix)
            {
                // Lists only the folder itself, one search per pattern, appending in the order of
                // suffix, so ImageIndex follows pattern order and not the folder's sort order.
                string[] strings = Directory.GetFiles(directoryName, item, SearchOption.TopDirectoryOnly); //按文件类型查找当前目录
                imageFiles.AddRange(strings);//控件文件类型的图片到集合文件
            }
            FileImageCount = imageFiles.Count();
            // IndexOf compares exact strings, so a path that differs only in case from the listed
            // one gives -1 and ImageIndex becomes 0.
            ImageIndex = imageFiles.IndexOf(imagePath)+1;
            ImageName = Path.GetFileName(imagePath);
            ImageSize = GetFormattedFileSize(imagePath);
            // Reads format details with ImageMagick; an unreadable file throws here, after the
            // earlier properties have already been set.
            ImageInfo = new MagickImageInfo(imagePath);
            // Shown in the current culture's date and time format.
            ImageEditDate = new FileInfo(imagePath).LastWriteTime.ToString();
        }

        /// <summary>
        /// Returns the file length scaled by 1024 to B, KB, MB or GB with two decimals, formatted
        /// in the current culture.
        /// </summary>
        private string GetFormattedFileSize(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            double fileBytes = Convert.ToDouble(fileInfo.Length);
            string size;
            // For example 1536 bytes is under 1024 * 1024, so it becomes 1536 / 1024 = 1.5 and
            // reads "1.50 KB"; 500 bytes reads "500.00 B".
            if (fileBytes < 1024)
                size = string.Format("{0:F2} B", fileBytes);
            else if (fileBytes < 1024 * 1024)
                size = string.Format("{0:F2} KB", fileBytes / 1024);
            else if (fileBytes < 1024 * 1024 * 1024)
                size = string.Format("{0:F2} MB", fileBytes / 1024 / 1024);
            else
                size = string.Format("{0:F2} GB", fileBytes / 1024 / 1024 / 1024);
            return size;
        }

        private async void OpenMassiveMaterialCommandHandler()
        {
            AnalysisReportHelper.Report_General("OpenMassiveMaterial");
            // Shows a preview dialog for a feature that is not available yet and waits for its
            // bool result; true and false are only reported under different event names.
            var mode = await HandyControl.Controls.Dialog.Show<FunctionPreviewView>("").Initialize<FunctionPreviewViewModel>(v =>
            {
                v.Content = "“海量素材”功能正在排队上线！你期待吗？";
            }).GetResultAsync<bool>();
            if (mode)
            {
                AnalysisReportHelper.Report_General("MassiveMaterialConfirm");
            }
            else
            {
                AnalysisReportHelper.Report_General("MassiveMaterialCancel");
            }

        }

        private void OpenAIDrawCommandHandler()
        {
            // The lookup uses the window's Name, so the AI drawing view must keep the name
            // "AiDrawing" for the reuse branch to work.
            var existWindow = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "AiDrawing");

            //AI绘图的打开按钮总数
            AiDrawingReportHelper.Report_AiDrawingWindowOpened();

            if (existWindow != null)
            {
                if (existWindow.WindowState == WindowState.Minimized)
                {
                    existWindow.WindowState = WindowState.Normal;
                }
                existWindow.Activate();
            }
            else
            {
                var dlg = new AiDrawingView() { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                // Opened modally, so this command does not return until the AI drawing window
                // closes.
                dlg.ShowDialog();
            }
        }

        private void OpenToastAction_Evnet(string message, int toastIcons)
        {
            // The toast is anchored to the last edit window this view model created, centred on
            // it, with a dark background and white text for three seconds. The int sent by the
            // shared action is cast straight to ToastIcons.
            ToastView.Show(editPictureWindow, message, new ToastOptions()
            {
                Icon = (ToastIcons)toastIcons,
                Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#18181A"),
                Location = ToastLocation.OwnerCenter,
                Time = 3000,
                IconSize = 30,
                FontSize = 14,
                Foreground = Brushes.White
            });
        }

        /// <summary>
        /// Opens the purchase window on the points or VIP page, owned by the main window; any other
        /// menu string is ignored.
        /// </summary>
        private void OpenIntegralAction_Event(string purchaseSetMenu, string function)
        {
            if (purchaseSetMenu.Equals("Points"))
            {
                PayHelper.OpenVIP(PurchaseSetMenu.Points, function, Application.Current.MainWindow);
            }
            else if (purchaseSetMenu.Equals("VIP"))
            {
                PayHelper.OpenVIP(PurchaseSetMenu.VIP, function, Application.Current.MainWindow);
            }
        }
        
        /// <summary>
        /// The three entry points differ only in the report prefix, which tells whether the first
        /// menu, the title bar or the shell right menu opened the editor.
        /// </summary>
        private void FirstMenuEditPictureHandler(EditPictureType type)
        {
            AnalysisReportHelper.Report_General($"OpenEditPicture{type}");
            OpenEditPicture(type);
        }

        private void TitleBarEditPictureHandler(EditPictureType type)
        {
            AnalysisReportHelper.Report_General($"TitleBarOpenEditPicture{type}");
            OpenEditPicture(type);
        }
        public void RightMenuEditPictureHandler(EditPictureType type)
        {
            AnalysisReportHelper.Report_General($"RightMenuStartup{type}");
            OpenEditPicture(type);
        }
        /// <summary>
        /// Reuses an open editor by switching it to the requested tool; otherwise creates one owned
        /// by the main window and loads the shown picture into it.
        /// </summary>
        private void OpenEditPicture(EditPictureType type)
        {
            // An open window named "EditPicture" is cast to EditPictureWindow without a check, so
            // that name must stay unique to the editor.
            var existWindow = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "EditPicture");
            if (existWindow != null)
            {
                (existWindow as EditPictureWindow).SelectedIndexChanged(type);
                if (existWindow.WindowState == WindowState.Minimized)
                {
                    existWindow.WindowState = WindowState.Normal;
                }
                existWindow.Activate();
            }
            else
            {
                // Kept in the field so toasts raised through the shared toast action appear over
                // this editor.
                editPictureWindow = new EditPictureWindow() { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                string showImagePath = ViewModelLocator.Instance.DispalyImage.showImagePath;
                var viewModel = editPictureWindow.DataContext as EditPictureWindowViewModel;
                // The tool is selected before the picture is passed to the view model, and the
                // window is shown only after both steps; Show keeps it modeless beside the main
                // window.
                editPictureWindow.SelectedIndexChanged(type);
                viewModel.OnNavigated(showImagePath);
                editPictureWindow.Show();
            }
        }

        /// <summary>
        /// Called by RightMenuStartupAction; each of the four convert entry points sends its own
        /// click report and then calls OpenConvert.
        /// </summary>
        public void RightMenuOpenConvertWindow(ConvertTypeEnum convertTypeEnum)
        {
            AnalysisReportHelper.Report_RightMenuConvertTypeClick(convertTypeEnum.ToString());
            OpenConvert(convertTypeEnum);
        }
        private void OpenConvertWindow(ConvertTypeEnum convertTypeEnum)
        {
            AnalysisReportHelper.Report_FirstMenuConvertTypeClick(convertTypeEnum.ToString());
            OpenConvert(convertTypeEnum);
        }

        private void TitleBarOpenConvertWindow(ConvertTypeEnum convertTypeEnum)
        {
            AnalysisReportHelper.Report_TitleBarConvertTypeClick(convertTypeEnum.ToString());
            OpenConvert(convertTypeEnum);
        }

        private void PopupOpenConvertWindow(ConvertTypeEnum convertTypeEnum)
        {
            AnalysisReportHelper.Report_PopupConvertTypeClick(convertTypeEnum.ToString());
            OpenConvert(convertTypeEnum);
        }

        /// <summary>
        /// Opens or reuses the converter window for the given mode on the shown picture; a missing
        /// path is passed on as "".
        /// </summary>
        private void OpenConvert(ConvertTypeEnum convertTypeEnum)
        {
            var showImagePath = ViewModelLocator.Instance.DispalyImage.showImagePath;

            var existWindow = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "ConvertMain");
            if (existWindow != null)
            {
                // An open converter always gets a fresh view model for the new mode and path.
                // Clearing DataContext first makes the bindings let go of the old model before the
                // new one is set.
                existWindow.DataContext = null;
                var convertMainViewModel = new ConvertMainViewModel(showImagePath ?? "", convertTypeEnum);
                existWindow.DataContext = convertMainViewModel;
                if (existWindow.WindowState == WindowState.Minimized)
                {
                    existWindow.WindowState = WindowState.Normal;
                }
                existWindow.Activate();
            }
            else
            {
                // A new converter is modeless, owned by the main window and centred on it.
                var newConvertMainViewModel = new ConvertMainViewModel(showImagePath ?? "", convertTypeEnum);
                var convertMainWindow = new ConvertMainWindow() { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner, DataContext = newConvertMainViewModel };
                convertMainWindow.Show();
            }
        }

        /// <summary>
        /// Hooks account and payment events, waits for the A/B-test roles to load, and only then
        /// picks the background layout, because IsRole depends on the loaded roles.
        /// </summary>
        private async void Loaded()
        {
            // Removing the login handler first stops repeated Loaded calls from adding it more
            // than once.
            AppManager.Current.Account.LoginStateChanged -= Account_LoginStateChanged;
            AppManager.Current.Account.LoginStateChanged += Account_LoginStateChanged;
            AppManager.Current.Payment.PayEvent += Payment_PayEvent;
            // The layout check below waits for this download to finish.
            await ABTest.Instance.LoadRolesAsync(new ABTestConfig()
            {
                DownloadUrl = "http://feedback.example/PictureViewer/ABTest/pictureviewer_abTest_config_Intermodal.json"
            });

            //实验背景设置
            if (AppManager.Current.ABTest.IsRole("PageExperiment_0724", "b"))
            {
                // Group "b" gets the pink layout only while no picture is shown; every other group
                // gets the white layout.
                if (!HasImageSource)
                {
                    ShowNewLayout();
                }
            }
            else
            {
                CloseNewLayout();

            }
        }
        /// <summary>
        /// After a completed payment it refreshes the account, updates the permanent-VIP flag, adds
        /// bonus points for the plan bought, then reloads the point and function counts.
        /// </summary>
        private async void Payment_PayEvent(object sender, PayArgs e)
        {
            if (e.PayState == PayState.Payed)
            {
                await AppManager.Current.Account.TryUpdateUserAsync();
                IsForeverVip = AppManager.Current.Account.User.IsPermanentVip;
                //积分购买成功后自动调用后台累积数量
                int userScore = UserFunctionItemHelp.QueryUserScore();
                // Monthly adds 10, yearly 30 and permanent 50 points to the stored score; a score
                // of 20 after a yearly purchase is saved as 50. Other goods add nothing.
                switch (e.GoodsInfo.VipType)
                {
                    case Torlavex.Models.App.VipType.MemberMonths:
                        UserFunctionItemHelp.SaveUserScore(userScore + 10);
                        break;
                    case Torlavex.Models.App.VipType.MemberForYear:
                        UserFunctionItemHelp.SaveUserScore(userScore + 30);
                        break;
                    case Torlavex.Models.App.VipType.MemberForever:
                        UserFunctionItemHelp.SaveUserScore(userScore + 50);
                        break;
                    default:
                        break;
                }
                // 重新获取积分和是否成功
                VipPointsHelper.Instance.InitializeAsync();
                // Uses the user object refreshed above, so the function counts match the new
                // purchase.
                UserFunctionItemHelp.UpdateTimes(AppManager.Current.Account.User.Functions);
            }
        }
        private void Account_LoginStateChanged(object sender, EventArgs e)
        {
            var loginState = AppManager.Current.Account.LoginState;
            // Only log-in and refresh states update the flag; any other state leaves IsForeverVip
            // as it was.
            if (loginState == LoginState.LogIn || loginState == LoginState.Refresh)
            {
                IsForeverVip = AppManager.Current.Account.User.IsPermanentVip;
            }
        }

        private void EditCommandHandler()
        {
        }

        /// <summary>
        /// Toggles the popup passed as the command parameter when there is one, and shows the About
        /// dialog in every case.
        /// </summary>
        private void MoreCommandHandler(Popup popup)
        {
            if (popup is not null)
            {
                popup.IsOpen = !popup.IsOpen;
            }

            // 快迭弹窗--关于我们
            AboutUsView aboutUsView = new AboutUsView();
            // Opened modally, so the command returns only when the dialog closes.
            aboutUsView.ShowDialog();

        }

        private void EvaluateCommandHandler()
        {
            try
            {
                // Asks the shell to open the store review page; an exception here is ignored, so a
                // failure shows nothing to the user.
                Process.Start(new ProcessStartInfo("ms-windows-store://review/?ProductId=YOUR_STORE_PRODUCT_ID"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the user window for a signed-in user and the login flow otherwise, reporting each
        /// from the main screen. A failed or cancelled login is ignored.
        /// </summary>
        private async void ShowAccountCommandHandler()
        {
            if (AppManager.Current.Account.IsLogin)
            {
                AnalysisReportHelper.Report_OpenUserInfo("主界面");
                AppManager.Current.Account.ShowUserWindow(Application.Current.MainWindow);
            }
            else
            {
                AnalysisReportHelper.Report_ClickLogin("主界面");
                try
                {
                    await AppManager.Current.Account.LoginAsync(Application.Current.MainWindow);
                }
                catch (Exception)
                {
                    // 暂时不处理
                }
            }
        }

        private void OpenGoodsWindowCommandHandler()
        {
            AnalysisReportHelper.Report_OpenVipPage("直接点击-主界面", "");
            // Opens the VIP purchase page owned by the main window, with the main-screen click as
            // its source.
            PayHelper.OpenVIP(PurchaseSetMenu.VIP, "主界面直接点击", Application.Current.MainWindow);
        }

        /// <summary>
        /// 打开打印设计窗口
        /// </summary>
        public void OpenAdvancedPrintingCommandHandler()
        {
            // 定义PrintDesign字符串
            const string PrintDesign = "PrintDesign";

            // 检查是否存在名为PrintDesign的窗口
            var existingWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == PrintDesign);

            // 报告打开打印设计窗口的操作
            AnalysisReportHelper.Report_OpenPrint();

            // 如果窗口已经存在，则激活窗口
            if (existingWindow != null)
            {
                // 如果窗口最小化，则恢复窗口
                if (existingWindow.WindowState == WindowState.Minimized)
                {
                    existingWindow.WindowState = WindowState.Normal;
                }
                existingWindow.Activate();
            }
            // 否则创建一个全新的窗口
            else
            {
                // 创建一个新的打印设计窗口
                var newWindow = new PrintDesignWindow() { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };

                // 如果当前存在文件，则将当前预览的文件添加到打印列表
                if (!string.IsNullOrEmpty(ViewModelLocator.Instance.DispalyImage.showImagePath))
                {
                    // Adds the shown picture to the new window's print list and selects the last
                    // entry of that list as the current item.
                    var viewModel = newWindow.DataContext as PrintDesignViewModel;
                    viewModel.AddImagesToPrintList(ViewModelLocator.Instance.DispalyImage.showImagePath, viewModel.PrintList);
                    viewModel.CurrentPrintItem = viewModel.PrintList.Last();
                }

                // 显示新窗口
                newWindow.Show();
            }
        }

        /// <summary>
        /// Pink image background stretched to fill the window; LayoutVisibility is set to false
        /// here.
        /// </summary>
        public void ShowNewLayout()
        {
            OriginalBackground = new ImageBrush()
            {
                ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/PictureViewer;component/Resources/Img/PinkBackground.png", UriKind.Absolute)),
                Stretch = Stretch.UniformToFill,
                TileMode = TileMode.None
            };
            LayoutVisibility = false;

        }
        public void CloseNewLayout()
        {
            // White background with LayoutVisibility set to true; OpenImage calls this before
            // every navigation.
            OriginalBackground = Brushes.White;
            LayoutVisibility = true;
        }
    }
}
