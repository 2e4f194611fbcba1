/*
 * Sets up and runs the picture viewer's single application instance. OnStartup registers services
 * and view models in the container, and it also sets up account, payment, theme, language, tray
 * icon and boot auto-run. It subscribes the handlers that later fill in the goods config and file
 * associations, and the ones that react to login and purchase windows. CreateMainWindow stores the
 * window in `main`. Main_Loaded, the Closing handler and the uninstall path all rely on that
 * field, so they depend on CreateMainWindow having run first. Command-line arguments come in two
 * ways: at first launch through Main_Loaded, and from later launches through OnStartupNextApp.
 * Both routes open files, run the uninstall retention flow or trigger right-menu actions.
 */
using CADImport;
using Torlavex.AppBase;
using Torlavex.AppBase.Account;
using Torlavex.AppBase.Data;
using Torlavex.AppBase.Pay;
using Torlavex.AppPlugs.Models;
using Torlavex.Common;
using TorlaVex.Config;
using Torlavex.Models.App;
using TorlaVexZip.FileAssociation;
using PictureViewer.Converter.Enums;
using PictureViewer.EditPicture.Enums;
using PictureViewer.Extensions;
using PictureViewer.Function.AiDrawing.Common.Helpers;
using PictureViewer.Function.PrintDesign.ViewModel;
using PictureViewer.Helper;
using PictureViewer.Interfaces;
using PictureViewer.Navigation;
using PictureViewer.Tool.Help;
using PictureViewer.View;
using PictureViewer.View.VipPay;
using PictureViewer.ViewModels;
using PictureViewer.Windows;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PictureViewer.Analysis;
using Path = System.IO.Path;
using PictureViewer.Controls;

namespace PictureViewer
{
    /// <summary>
    /// Lifecycle class for `App`. The base class calls the overrides below: startup, window
    /// creation, next-instance arguments, exit and unhandled exceptions.
    /// </summary>
    class TorlavexApp : TorlavexAppBase<App>
    {
        /// <summary>
        /// When true, the next goods-window close skips the close-retention offer, and
        /// ShowCloseRetention resets it to false.
        /// </summary>
        private bool isVipStartupShow = false;
        /// <summary>
        /// Read right after the uninstall retention offer closes. If it is true, the main window is
        /// shown again instead of uninstalling, even when nothing was paid.
        /// </summary>
        public bool GiveUpUninstall = false;
        /// <summary>
        /// Thread-safe lazy singleton: the first read of Current builds the only instance, and
        /// every thread gets that same object.
        /// </summary>
        private static Lazy<TorlavexApp> _instance = new Lazy<TorlavexApp>(() => new TorlavexApp(), true);
        /// <summary>
        /// Assigned only in CreateMainWindow. The Loaded, Closing and uninstall paths dereference
        /// it, so they rely on that method having run.
        /// </summary>
        private PictureViewer.Windows.MainWindow main;

        internal static TorlavexApp Current
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// Executable path registered as the default app for the associated extensions. Uninstall
        /// declares its own local of the same name, which hides this field there.
        /// </summary>
        static readonly string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"CyteRio.exe");
        /// <summary>
        /// Icon path passed along with exePath when file associations are written.
        /// </summary>
        static readonly string icoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources\AssociationIcon.ico");

        /// <summary>
        /// Order matters here: dev logging is enabled first so later steps can log. The managers
        /// and view models are registered before anything resolves them, and the app config is set
        /// before the AB test init event can fire.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            AppManager.Current.EnabledDevLogs(); //启用开发日志
            TorlavexDev.Logger.Info($"程序启动");

            // Each Register call returns the container for the next one. The account manager is
            // registered first, then the data manager, then the payment manager, all on
            // AppManager.Current.Ioc.
            AppIocEx.RegisterPaymentManager<PaymentManager>(AppIocEx.RegisterDataManager<DataManager>(AppIocEx.RegisterAccountManager<AccountManager>(AppManager.Current.Ioc)));
            // Registers navigation and all view models before any window asks the container for
            // them.
            Register();
            CADImport.Protection.Register("Example Software Co.", "licensing@vendor.example", "YOUR_CADIMPORT_REGISTRATION_KEY", false);

            // Sets a 40-pixel caption height for windows drawn with the shared UI theme.
            Torlavex.UI.UITheme.Current.Parameters.CaptionHeight = 40;
            // Icon is a pack URI into the entry assembly's Resources. Version is the entry
            // assembly's full version string. Platform is set from the package channel here but is
            // replaced a few lines below.
            AppInfo appInfo = new AppInfo()
            {
                AppIcon = $"/{Assembly.GetEntryAssembly().GetName().Name};component/Resources/Icon.ico",
                Version = Assembly.GetEntryAssembly().GetName().Version.ToString(),
                Package = AccountConfig.PackageName,
                Platform = AccountConfig.PackageChannel,
                TorlavexApiKey = AccountConfig.AuthKey
            };
            // Loads the language resource dictionary that matches the current culture before any
            // window is built.
            BasicFunctionSettings();
            LanguageHelper.Language = System.Globalization.CultureInfo.CurrentCulture.Name;
            appInfo.AppName = AccountConfig.AppName;
            // Overrides the Platform set in the initializer above, so the configured package
            // channel is not what AppInfo carries.
            appInfo.Platform = PublishPlatform.GW_WEB;
            // The installer-name file resolves to %AppData%\<Package>\Configs\DownExeName.txt,
            // with the package name taken from AccountConfig.
            AppManager.Current.SetAppConfig(new AppConfig()
            {
                AppInfo = appInfo,
                ABTestConfig = new ABTestConfig()
                {
                    DownloadUrl = "http://feedback.example/PictureViewer/ABTest/pictureviewer_abTest_config_QihuIntermodal.json",
                },
                SemInstallerNameFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appInfo.Package, "Configs", "DownExeName.txt"),
                SemApiConfigUrl = "https://config.example/pc-config/PictureViewer/PictureViewer_Install-Config.json"
            });
            // Fires once analysis and AB test setup finish. Goods config and file associations
            // wait for it because they are written in that handler.
            AppManager.Current.AnalysisAndABTestInitComplated += Current_AnalysisAndABTestInitComplated;
            // Account integration settings copied from AccountConfig, then handed to the account
            // manager through the options callback.
            LenovoConfig lenovoConfig = new LenovoConfig();
            lenovoConfig.AppId = AccountConfig.LenovoAppId;
            lenovoConfig.MchId = AccountConfig.LenovoMchId;
            lenovoConfig.PrivateKey = AccountConfig.LenovoPrivateKey;
            LenovoEx.RegisterLenovoAccount(AppManager.Current.Account, (options) =>
            {
                options.ApiConfig = lenovoConfig;
            });
            LenovoEx.UseLenovoAccount(AppManager.Current.Account);
            // Tells the account manager which window to open for user info.
            AppManager.Current.Account.RegisterUserWindow(typeof(UserInfo));

            // Starts the payment manager's automatic status checks for QR-code payments.
            AppManager.Current.Payment.AutoQueryQrcodePayState();


            // One pay config object is shared by both pay registrations below.
            LenovoPayConfig lenovoPayConfig = new LenovoPayConfig();

            lenovoPayConfig.AppId = 0;
            lenovoPayConfig.MchId = 0;
            lenovoPayConfig.Key = "YOUR_LENOVO_PAY_PRIVATE_KEY";

            LenovoPayEx.RegisterLenovoPay(AppManager.Current.Payment, lenovoPayConfig);
            LenovoQrcodePayV1Ex.RegisterLenovoQrcodePayV1(AppManager.Current.Payment, lenovoPayConfig);

            // Makes LatestBuyVipWindow, with its view model, the window the payment manager opens
            // for goods.
            AppManager.Current.Payment.RegisterGoodsWindow<LatestBuyVipWindow, LatestBuyVipWindowViewModel>();
            // Every goods-window close goes through ShowCloseRetention.
            AppManager.Current.Payment.GoodsWindowClosed += Payment_GoodsWindowClosed;
            // Refreshes user data whenever login succeeds.
            AppManager.Current.Account.LoginStateChanged += Account_LoginStateChanged;
            TaskbarIconHelper.Instance.InitializeNotifyIcon();

            //注册开机自启动
            if (!AppManager.Current.DataManager.LocalStore.Has("IsBootAutoRunApplication"))
            {
                // First run: the flag is missing, so it is saved as true and auto-run is
                // registered. On later runs auto-run is re-registered only if the stored flag is
                // true but the registry entry is gone. A stored false leaves auto-run off.
                AppManager.Current.DataManager.LocalStore.Set<bool>("IsBootAutoRunApplication", true);
                PictureViewer.Helper.SelfStartingHelper.SelfRunning(true);
            }
            else
            {
                if (AppManager.Current.DataManager.LocalStore.Get<bool>("IsBootAutoRunApplication") && !PictureViewer.Helper.SelfStartingHelper.IsExistByReg())
                {
                    PictureViewer.Helper.SelfStartingHelper.SelfRunning(true);
                }
            }
            // Runs after the auto-run step as the last sync setup before the points helper starts.
            InitHelper.RenameFriendlyName();
            // Started without awaiting, so OnStartup returns while it is still running.
            VipPointsHelper.Instance.InitializeAsync();
        }

        /// <summary>
        /// Runs after analysis and AB test init. It loads goods config into payment, makes exePath
        /// the default app for every extension in ExtDefaultApp_All, and records that list in the
        /// registry.
        /// </summary>
        private void Current_AnalysisAndABTestInitComplated(object sender, EventArgs e)
        {
            var goodsConfig = GoodsResourceHelper.GetAllGoodsConfigItems();
            AppManager.Current.Payment.SetGoodsConfig(goodsConfig);
            FileExtensionsHelper.SetDefaultApp(AccountConfig.ProgIdPrefix, exePath, icoPath, FileExtensionsHelper.ExtDefaultApp_All);
            // Stores the extensions joined by commas under HKCU\SOFTWARE\TorlaVex\<ProgIdPrefix>,
            // value "association". For example, a list of ".jpg" and ".png" is saved as
            // ".jpg,.png".
            Microsoft.Win32.Registry.SetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "association", string.Join(",", FileExtensionsHelper.ExtDefaultApp_All));
        }

        /// <summary>
        /// Handles arguments forwarded from a later launch to this running instance. Nothing
        /// happens until ViewModelLocator.Instance exists and at least one argument was passed.
        /// </summary>
        protected override async void OnStartupNextApp(StartupNextAppInstanceEventArgs e)
        {
            base.OnStartupNextApp(e);
            // 必须在 ViewModelLocator.Instance 就绪后才处理
            if (ViewModelLocator.Instance == null || e.Args.Length <= 0)
            {
                return;
            }
            try
            {
                if (e.Args.Any(x => x.Equals("UninstallVIP") || x.Equals("--uninstall-act")))
                {
                    // The main window is hidden first. Outside group "b" of the uninstall
                    // retention test, or for a VIP user, the uninstaller starts and the app shuts
                    // down straight away. Otherwise the retention offer is tried, and the window
                    // comes back if the offer was paid or GiveUpUninstall is set.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        main.Hide();
                        if (!AppManager.Current.ABTest.IsRole("UninstallRetentionTest_0625", "b") || AppManager.Current.Account.User.IsVip)
                        {
                            Uninstall();
                            ExitApp();
                        }
                        else
                        {
                            bool isOpen = PictureViewer.Helper.PayHelper.OpenUninstallVip("UninstallRetention");
                            if (isOpen || GiveUpUninstall)
                            {
                                ShowMianWindow();
                            }
                            else
                            {
                                Uninstall();
                                ExitApp();
                            }
                        }

                    });
                }
            }
            catch (Exception)
            {
            }
            // Runs after the uninstall check whatever its result, and opens the passed paths in
            // the default view.
            await ViewModelLocator.Instance.DefaultView.LoadedFile(e.Args);
            // Right-menu flags are "|" followed by an operation name. The else-if chain runs only
            // the first match in this order, so arguments holding both "|Print" and "|ImageToPDF"
            // only open advanced printing.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var mainWindowviewMoedl = System.Windows.Application.Current.MainWindow?.DataContext as MainWindowViewModel;
                if (e.Args.Any(x => x.Equals("|Print")))
                {
                    mainWindowviewMoedl.OpenAdvancedPrintingCommandHandler();
                }
                else if (e.Args.Any(x => x.Equals($"|{nameof(OperationType.ImageCompression)}")))
                {
                    mainWindowviewMoedl.RightMenuOpenConvertWindow(ConvertTypeEnum.Compress);//图片压缩
                }
                else if (e.Args.Any(x => x.Equals($"|{nameof(OperationType.ImageToPDF)}")))
                {
                    mainWindowviewMoedl.RightMenuOpenConvertWindow(ConvertTypeEnum.ToPdf);//图片转PDF
                }
                else if (e.Args.Any(x => x.Equals("|RemovingWatermarks")))
                {
                    mainWindowviewMoedl.RightMenuEditPictureHandler(EditPictureType.RemoveWatermark);//移除水印
                }
                else if (e.Args.Any(x => x.Equals($"|{nameof(OperationType.ConvertImageFormats)}")))
                {
                    mainWindowviewMoedl.RightMenuOpenConvertWindow(ConvertTypeEnum.FormatConversion);//格式转换
                }
                else if (e.Args.Any(x => x.Equals($"|{nameof(OperationType.ModifyTheSize)}")))
                {
                    mainWindowviewMoedl.RightMenuOpenConvertWindow(ConvertTypeEnum.Resize);//调整大小
                }
                else if (e.Args.Any(x => x.Equals($"|{nameof(OperationType.BatchRotation)}")))
                {
                    mainWindowviewMoedl.RightMenuOpenConvertWindow(ConvertTypeEnum.Rotate);//批量旋转
                }
                else if (e.Args.Any(x => x.Equals($"|{nameof(OperationType.BatchModification)}")))
                {
                    mainWindowviewMoedl.RightMenuOpenConvertWindow(ConvertTypeEnum.Resize);//批量修改
                }
                else if (e.Args.Any(x => x.Equals($"|{nameof(OperationType.BatchRenaming)}")))
                {
                    mainWindowviewMoedl.RightMenuOpenConvertWindow(ConvertTypeEnum.Rename);//批量重命名
                }
                else if (e.Args.Any(x => x.Equals($"|{nameof(OperationType.BatchAddWatermarks)}")))
                {
                    mainWindowviewMoedl.RightMenuOpenConvertWindow(ConvertTypeEnum.Watermark);//批量添加水印
                }
                else if (e.Args.Any(x => x.Equals($"|{nameof(OperationType.BatchCompression)}")))
                {
                    mainWindowviewMoedl.RightMenuOpenConvertWindow(ConvertTypeEnum.Compress);//批量压缩
                }
            });
        }

        /// <summary>
        /// The close-retention offer opens only when all of these hold: the flag is false, the
        /// purchase failed, the user is not VIP, and the closed window is the default goods window.
        /// Example: a non-VIP user closes LatestBuyVipWindow without paying, and
        /// CloseRetentionControl opens over the main window. In every other case the flag is
        /// cleared.
        /// </summary>
        private void ShowCloseRetention(Torlavex.AppBase.GoodsWindowClosedEventArgs e)
        {
            if (!this.isVipStartupShow && !e.PaySuccess && !AppManager.Current.Account.User.IsVip && AppManager.Current.Payment.IsDefaultGoodsWindow(e.Window.GetType()))
            {
                PayHelper.OpenVIP(typeof(CloseRetentionControl), typeof(CloseRetentionViewModel), Application.Current.MainWindow);
            }
            else
            {
                this.isVipStartupShow = false;
            }
        }

        private void Payment_GoodsWindowClosed(object sender, Torlavex.AppBase.GoodsWindowClosedEventArgs e)
        {
            ShowCloseRetention(e);
        }

        /// <summary>
        /// Picks the language dictionary already merged into the app resources, using the
        /// Languages/&lt;culture&gt;.xaml source. If that is missing it falls back to en-US, so a
        /// culture such as "fr-FR" with no file gets English. Removing and re-adding moves the
        /// dictionary to the end, where WPF gives its keys priority over earlier merged
        /// dictionaries. Any exception is logged rather than thrown.
        /// </summary>
        private void BasicFunctionSettings()
        {
            try
            {
                SettingService.Instance.Language = System.Globalization.CultureInfo.CurrentCulture.Name;
                // The search below runs over this copy of the merged dictionaries.
                var mergedDictionaries = new List<ResourceDictionary>();
                foreach (ResourceDictionary item in Application.Current.Resources.MergedDictionaries)
                {
                    mergedDictionaries.Add(item);
                }
                var requestedCulture = $"pack://application:,,,/PictureViewer;component/Languages/{SettingService.Instance.Language}.xaml";
                var languageDictionary = mergedDictionaries.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
                if (languageDictionary == null)
                {
                    requestedCulture = "pack://application:,,,/PictureViewer;component/Languages/en-US.xaml";
                    languageDictionary = mergedDictionaries.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
                }
                Application.Current.Resources.MergedDictionaries.Remove(languageDictionary);
                Application.Current.Resources.MergedDictionaries.Add(languageDictionary);
            }
            catch (System.Exception ex)
            {
                TorlavexDev.Logger.Error($"基础功能设置出现错误:{ex}");
            }
        }

        /// <summary>
        /// Services are registered before view models.
        /// </summary>
        private void Register()
        {
            RegisterService();
            RegisterViewModel();
        }

        private void RegisterService()
        {
            // Maps INavigateService to NavigateService with RegisterSingle.
            AppManager.Current.Ioc.RegisterSingle<INavigateService, NavigateService>();
        }

        /// <summary>
        /// EditViewModel and DisplayImageViewModel use RegisterSingleViewModel. Every other view
        /// model here uses RegisterViewModel.
        /// </summary>
        private void RegisterViewModel()
        {
            AppManager.Current.Ioc.RegisterViewModel<MainWindowViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<MoreViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<DefaultViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<AskViewModel>();
            AppManager.Current.Ioc.RegisterSingleViewModel<EditViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<ImageFileInfoViewModel>();
            AppManager.Current.Ioc.RegisterSingleViewModel<DisplayImageViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<UserInfoViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<WeChatAliPayLoginViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<VipPrivilegeBuyViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<BuyVipView2Model>();
            AppManager.Current.Ioc.RegisterViewModel<BuyVipViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<CloseRetentionViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<NewBuyVipControlViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<PictureConversionViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<CADImageViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<CADPrintWindowVM>();
            AppManager.Current.Ioc.RegisterViewModel<AIEditViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<IntegralVipVM>();
            AppManager.Current.Ioc.RegisterViewModel<AdvancedPrintingWindowViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<LatestBuyVipWindowViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<PrintDesignViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<UninstallRetention2Vm>();
            AppManager.Current.Ioc.RegisterViewModel<CloseAppRetentionViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<MicrosoftVipViewModel>();
            AppManager.Current.Ioc.RegisterViewModel<MSCloseSubscriptionViewModel>();
        }

        /// <summary>
        /// No startup window is created, and the loading handler below reports success at once, so
        /// startup goes straight to the main window.
        /// </summary>
        protected override Window CreateStartupWindow()
        {
            return null;
        }
        protected override Task<bool> StartupWindowLoadingHandler()
        {
            return Task.FromResult<bool>(true);
        }
        /// <summary>
        /// Builds the main window and keeps it in `main`. Loaded handlers run in subscription
        /// order: Main_Loaded first, then the handler that hides and minimizes the window when the
        /// BootAutoRun argument is present.
        /// </summary>
        protected override Window CreateMainWindow()
        {
            main = new MainWindow();

            main.Loaded += Main_Loaded;
            main.Loaded += (s, e) =>
            {
                if (Args.Any(x => x.Equals("BootAutoRun")))
                {
                    main.Visibility = Visibility.Hidden;
                    main.WindowState = WindowState.Minimized;
                }
            };
            main.Closing += Main_Closing;
            return main;
        }

        /// <summary>
        /// Sends the exit analysis report when the application exits.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            AnalysisReportHelper.Report_Exit();
        }

        /// <summary>
        /// Marks every unhandled exception as handled and logs it as fatal.
        /// </summary>
        protected override void OnException(AppExceptionEventArgs e)
        {
            e.Handled = true;
            TorlavexDev.Logger.Fatal($"捕获到未处理的异常 - {e.Exception}");
        }

        /// <summary>
        /// Only a LoginSuccess state triggers the user refresh. Other login state changes are
        /// ignored.
        /// </summary>
        private async void Account_LoginStateChanged(object sender, EventArgs e)
        {
            if (AppManager.Current.Account.LoginState == LoginState.LoginSuccess)
            {
                await AccountManagerEx.TryUpdateUserAsync(AppManager.Current.Account);
            }
        }

        /// <summary>
        /// For the default publish channel, with NoMoreShowScoreView not yet stored and a non-zero
        /// view count, the picture view count is saved. If a plug opens a goods window on close,
        /// the close is cancelled and the window stays open.
        /// </summary>
        private void Main_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (AccountConfig.PackageChannel == default(PublishPlatform) && !AppManager.Current.DataManager.LocalStore.Has("NoMoreShowScoreView") && PayHelper.ViewPictrueCount != 0)
            {
                StoreEx.TrySet(AppManager.Current.DataManager.LocalStore, "ViewPictrueCount", PayHelper.ViewPictrueCount);
            }
            if (AppManager.Current.TryOpenGoodsWindowFromPlug(Torlavex.AppPlugs.Models.WindowOpenType.Closed))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Takes one of two paths depending on whether launch arguments exist. After that it logs
        /// in, sets up AB-controlled buttons, counts uses, may run the uninstall retention flow,
        /// and shows startup popups.
        /// </summary>
        private async void Main_Loaded(object sender, RoutedEventArgs e)
        {
            if (Args.Length != 0)
            {
                await ViewModelLocator.Instance.DefaultView.LoadedFile(Args);
                // 右键菜单的操作在图片打开之后执行
                main.Dispatcher.BeginInvoke(((MainWindowViewModel)main.DataContext).RightMenuStartupAction, System.Windows.Threading.DispatcherPriority.ContextIdle);
                // Analysis is ready before any of the reports below are sent.
                await AppManager.Current.InitAnalysisAsync();
                // The last argument is treated as the opened file. "Start" or "install" return
                // from the whole method, which also skips login, the button setup, use counting,
                // the uninstall check and all popups.
                var lastStr = Args.LastOrDefault();
                if (lastStr == "Start" || lastStr == "install")
                {
                    return;
                }
                // Reports the extension and the bare name. For example, "C:\pics\photo.png" gives
                // ".png" and "photo".
                AnalysisReportHelper.Report_OpenAllImage(Path.GetExtension(lastStr), Path.GetFileNameWithoutExtension(lastStr));
                if (Args.Any(x => x.Equals($"|{nameof(OperationType.RightMenuStartup)}")))
                {
                    AnalysisReportHelper.Report_StartupMode("右键菜单启动");
                }
                else
                {
                    AnalysisReportHelper.Report_StartupMode("文件关联启动");
                }
                AnalysisReportHelper.Report_CorrelationOpen(Path.GetExtension(lastStr));
            }
            else
            {
                // Times analysis init for a direct launch and writes the milliseconds to the
                // console.
                System.Diagnostics.Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                await AppManager.Current.InitAnalysisAsync();
                stopwatch.Stop();
                Console.WriteLine($"执行时间: {stopwatch.ElapsedMilliseconds} 毫秒");
            }
            TorlavexDev.Logger.Info($"主窗口加载完毕");
            // Dialogs without an explicit owner now attach to the main window.
            Torlavex.UI.UIDialog.DefaultParentWindow = App.MainWindow;
            // Auto-login finishes before the AB-test roles below are checked.
            await AppManager.Current.Account.AutoLoginAsync();

            // This button is always collapsed, while the AI drawing button shows only for AB group
            // "a".
            main.btnMassiveMaterial.Visibility = Visibility.Collapsed;
            if (AppManager.Current.ABTest.IsRole("AiDrawing_260114", "a"))
            {
                main.btnAIDraw.Visibility = Visibility.Visible;
            }
            else
            {
                main.btnAIDraw.Visibility = Visibility.Collapsed;
            }
            // A direct launch always counts a use. TryGet leaves 0 when the key is missing, so the
            // first stored value is 1.
            if (Args.Length == 0)
            {
                AnalysisReportHelper.Report_StartupMode("直接启动");
                AppManager.Current.DataManager.LocalStore.TryGet<int>("appUseTime", out int appUseTime);
                AppManager.Current.DataManager.LocalStore.Set("appUseTime", ++appUseTime);
            }
            else
            {
                // A launch with arguments counts a use only for users in group "a" of the
                // file-association test.
                if (AppManager.Current.ABTest.IsRole("FileAssociationsShowVipPageTest_0106", "a"))
                {
                    AppManager.Current.DataManager.LocalStore.TryGet<int>("appUseTime", out int appUseTime);
                    AppManager.Current.DataManager.LocalStore.Set("appUseTime", ++appUseTime);
                }
                try
                {
                    // Same decision as in OnStartupNextApp, except the window is not hidden first,
                    // and a return here skips all the popups below.
                    if (Args.Any(x => x.Equals("UninstallVIP") || x.Equals("--uninstall-act")))
                    {
                        if (!AppManager.Current.ABTest.IsRole("UninstallRetentionTest_0625", "b") || AppManager.Current.Account.User.IsVip)
                        {
                            Uninstall();
                            ExitApp();
                            return;
                        }
                        else
                        {
                            bool isOpen = PictureViewer.Helper.PayHelper.OpenUninstallVip("UninstallRetention");
                            if (isOpen || GiveUpUninstall)
                            {
                                ShowMianWindow();
                            }
                            else
                            {
                                Uninstall();
                                ExitApp();
                                return;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Asks the main window's view model to show the welfare popup on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var vm = System.Windows.Application.Current.MainWindow?.DataContext as MainWindowViewModel;
                vm.WelfarePopup();
            });

            // Lets a plug open a goods window at startup.
            AppManager.Current.TryOpenGoodsWindowFromPlug(Torlavex.AppPlugs.Models.WindowOpenType.Startup);
            // Registry.GetValue returns null when the key is missing and "False" when only the
            // value is missing. Example: the key exists but has no value, so isAssociationOpen is
            // false; if IsPopupAssociationShowAnymore is also false, the association prompt opens.
            // A missing key makes TryParse fail, and no prompt is shown.
            if (bool.TryParse(Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\PictureViewer", "isAssociationOpen", false.ToString())?.ToString(), out bool isAssociationOpen))
            {
                // isAnymore stays false when the key has never been stored.
                AppManager.Current.DataManager.LocalStore.TryGet<bool>("IsPopupAssociationShowAnymore", out bool isAnymore);
                if (!isAssociationOpen && !isAnymore)
                {
                    (main.DataContext as MainWindowViewModel).IsPopupAssociationOpen = true;
                }
            }
        }

        /// <summary>
        /// Restores a window hidden by the uninstall path, putting it back in the taskbar and
        /// showing it.
        /// </summary>
        private void ShowMianWindow()
        {
            main.ShowInTaskbar = true;
            main.Show();
        }

        /// <summary>
        /// Launches Uninstall.exe from the app folder through the shell and does not wait for it.
        /// Disposing the Process object does not stop the started program. Start failures are
        /// caught, so the ExitApp call that follows still runs.
        /// </summary>
        private void Uninstall()
        {
            string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Uninstall.exe");
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = exePath,
                Arguments = "",
                UseShellExecute = true,
                CreateNoWindow = true
            };
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo = startInfo;
                    process.Start();
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // 卸载程序启动失败
            }
            catch (Exception)
            {
                // 其他异常
            }
        }

        /// <summary>
        /// Shuts down the WPF application. Every uninstall branch calls this right after Uninstall.
        /// </summary>
        private void ExitApp()
        {
            Application.Current.Shutdown();
        }
    }
}
