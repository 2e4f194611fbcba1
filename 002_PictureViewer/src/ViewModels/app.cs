/*
 * Two WPF view models for the picture viewer. CloseRetentionViewModel backs a retention offer
 * window: it loads goods prices from the payment service and derives the crossed-out and
 * discounted figures from them. It builds a QR-code order for the selected goods, and it drives a
 * countdown to the end of the day from a shared dispatcher timer. DefaultViewModel is the start
 * page. It takes a file from an open dialog, from command-line arguments or from a drag, and
 * passes the path to the navigation service. A path whose upper-cased extension is in the CAD list
 * goes to the CAD view, and any other path goes to the image view.
 */
using HandyControl.Tools.Extension;
using ImageMagick;
using Microsoft.Win32;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using Torlavex.UI.Mvvm;
using PictureViewer.Analysis;
using PictureViewer.Controls;
using PictureViewer.Enums;
using PictureViewer.Helper;
using PictureViewer.Interfaces;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using PictureViewer.Windows;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Path = System.IO.Path;
using Application = System.Windows.Application;
using Growl = HandyControl.Controls.Growl;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// A purchase view model whose goods and QR-code loading are overridden to use the retention
    /// prices. The Window it closes and passes to the payment service is only set once
    /// LoadedCommand has run.
    /// </summary>
    public class CloseRetentionViewModel : GoodsWindowVm
    {
        /// <summary>
        /// Static, so every instance of this view model subscribes its Tick handler to the same
        /// timer, and removes it when its window closes. The 41 ms interval gives about 24 updates a
        /// second, fast enough for the millisecond digits in FourthNum to change visibly.
        /// </summary>
        static readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render)
        {
            Interval = TimeSpan.FromMilliseconds(41)
        };

        private string _firstNum = "0";

        /// <summary>
        /// 第一个数
        /// </summary>
        public string FirstNum
        {
            get => _firstNum;
            set => SetValue(ref _firstNum, value);
        }
        private string _secondNum = "0";

        /// <summary>
        /// 第二个数
        /// </summary>
        public string SecondNum
        {
            get => _secondNum;
            set => SetValue(ref _secondNum, value);
        }

        private string _thirdNum = "0";

        /// <summary>
        /// 第三个数
        /// </summary>
        public string ThirdNum
        {
            get => _thirdNum;
            set => SetValue(ref _thirdNum, value);
        }

        private string _fourthNum = "0";

        /// <summary>
        /// 第四个数
        /// </summary>
        public string FourthNum
        {
            get => _fourthNum;
            set => SetValue(ref _fourthNum, value);
        }

        /// <summary>
        /// Not read or written by any member in this class.
        /// </summary>
        private decimal _discount;

        decimal _discount02;

        /// <summary>
        /// 优惠金额
        /// </summary>
        private int _coupon = 50;
        /// <summary>
        /// 优惠金额
        /// </summary>
        public int Coupon
        {
            get => _coupon;
            set => SetValue(ref _coupon, value);
        }

        /// <summary>
        /// 叠加金额
        /// </summary>
        private decimal _couponStacking;

        /// <summary>
        /// 叠加金额
        /// </summary>
        public decimal CouponStacking
        {
            get => _couponStacking;
            set => SetValue(ref _couponStacking, value);
        }

        /// <summary>
        /// 优惠后金额
        /// </summary>
        private decimal _couponPrice;
        /// <summary>
        /// 优惠后金额
        /// </summary>
        public decimal CouponPrice
        {
            get => _couponPrice;
            set => SetValue(ref _couponPrice, value);
        }

        /// <summary>
        /// 原价
        /// </summary>
        private decimal orgPrice = 59;
        /// <summary>
        /// 原价
        /// </summary>
        public decimal OrgPrice
        {
            get => orgPrice;
            set => SetValue(ref orgPrice, value);
        }

        private decimal _price;
        private bool _intermodal;
        private PayType _category;

        private GoodsInfo _goodsInfo;
        private bool _isLogin;
        private ImageSource _qrCode;

        /// <summary>
        /// Each new instance adds its own handler and starts the shared timer; Start on a timer
        /// that is already running leaves it running.
        /// </summary>
        public CloseRetentionViewModel()
        {
            _dispatcherTimer.Tick += _dispatcherTimer_Tick;
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// Removes only this instance's handler and does not stop the timer, so other instances
        /// that are still subscribed keep ticking.
        /// </summary>
        public override void Unloaded()
        {
            base.Unloaded();
            _dispatcherTimer.Tick -= _dispatcherTimer_Tick;
        }

        public override string WindowName => "挽留窗口";

        /// <summary>
        /// Sets OrgPrice before the goods lookup because both derived figures subtract from it.
        /// With a highest price of 99, a selected price of 49 and Coupon 50: OrgPrice = 149,
        /// CouponStacking = 149 - 49 - 50 = 50, and CouponPrice = 149 - 50 = 99, the highest price
        /// again. Any exception is swallowed, and the finally block always clears IsGoodsLoading.
        /// </summary>
        protected override async Task LoadGoodsAsync()
        {
            if (IsInDesignMode)
            {
                return;
            }
            IsGoodsLoading = true;
            try
            {
                OrgPrice = await GetPermanentVipPrice();
                var goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(GetItemPriceById());
                // Only the first goods returned for the platform id is used.
                var selectedGoods = goods?.FirstOrDefault();
                SelectGoods(selectedGoods);
                CouponStacking = OrgPrice - selectedGoods.Price - Coupon;
                CouponPrice = OrgPrice - Coupon;
            }
            catch
            {
            }
            finally
            {
                IsGoodsLoading = false;
            }
        }

        /// <summary>
        /// Does nothing unless the user is logged in, the window is in QR pay mode and a goods with
        /// a non-blank id is selected. The catch does not rethrow, so IsQrcodeLoading is cleared on
        /// both success and failure.
        /// </summary>
        protected override async Task LoadQrcodeAsync()
        {
            if (AppManager.Current.Account.IsLogin && IsQrcodePayMode)
            {
                if (!string.IsNullOrWhiteSpace(SelectedGoods?.Id))
                {
                    IsQrcodeLoading = true;
                    QrcodeError = false;
                    try
                    {
                        // Passes Window, which LoadedCommandHandler sets, together with the
                        // currently selected pay type.
                        var qrcode = await AppManager.Current.Payment.CreateQrcodeOrderAsync(new OrderInfo
                        {
                            GoodsId = SelectedGoods.Id,
                            Source = "挽留界面",
                            PayType = SelectedPayTypeInfo.PayType
                        }, Window);
                        QrcodeImage = qrcode.QrcodeImage;
                    }
                    catch
                    {
                        // A failed order leaves no image, and QrcodeError is set so the view can
                        // show the error state.
                        QrcodeImage = null;
                        QrcodeError = true;
                    }
                    IsQrcodeLoading = false;
                }
            }
        }

        QrcodeModel CurrentQrcodeModel { get; set; }

        /// <summary>
        /// Expects the view to pass its Window as the command parameter.
        /// </summary>
        public ICommand LoadedCommand => base.EnsureCommand<Window>(LoadedCommandHandler);
        public ICommand LoginCommand => base.EnsureCommand(LoginCommandHandler);

        public ICommand CloseCommand => base.EnsureCommand(ClsoeCommandHandler);



        /// <summary>
        /// Stores the window that CloseCommand closes and that order creation receives.
        /// </summary>
        void LoadedCommandHandler(Window window)
        {
            Window = window;
        }


        //1 获取会员最高价格加优惠金额作为原价
        async Task<decimal> GetPermanentVipPrice()
        {
            GoodsInfo[] goods = null;
            if (AppManager.Current.AppInfo.Platform == PublishPlatform.Android)
            {
                if (AppManager.Current.ABTest.IsRole("PriceTest_1112", "b"))
                {
                    goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(new string[] { "01370", "01371", "0776" });
                }
                else if (AppManager.Current.ABTest.IsRole("PriceTest_1112", "a"))
                {
                    goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(new string[] { "0776", "0777", "0778" });
                }
                else if (AppManager.Current.ABTest.IsRole("PriceTest_1112", "c"))
                {
                    goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(new string[] { "01644", "01642", "01645" });
                }
                else
                { goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(new string[] { "01370", "01371", "0776" }); }
            }
            else
            {
                goods = await AppManager.Current.Payment.GetGoodsAsync();
            }
            //取出最大的Price
            var permanentVip = goods.Max(g => g.Price);
            return permanentVip + Coupon;
        }

        //1.1 按平台获取现价商品id
        string[] GetItemPriceById()
        {
            switch (AppManager.Current.AppInfo.Platform)
            {
                case PublishPlatform.Android:
                    if (AppManager.Current.ABTest.IsRole("PriceTest_1112", "c"))
                    {
                        return new string[] { "01643" };
                    }
                    return new string[] { "0779" };
                case PublishPlatform.WinCommon:
                    return new string[] { "01287" };
                case PublishPlatform.ARM:
                    return new string[] { "01289" };
                case PublishPlatform.WinCommonStore:
                    return new string[] { "01281" };
                case PublishPlatform.ARMStore:
                    return new string[] { "01273" };
                case PublishPlatform.macOS:
                    return new string[] { "01278" };
                case PublishPlatform.HMAndroidStore:
                    return new string[] { "01298" };
                case PublishPlatform.DS文件服务器版:
                    return new string[] { "01837" };
                case PublishPlatform.DS企业定制客户端:
                    return new string[] { "01844" };
                case PublishPlatform.corel:
                    return new string[] { "01762" };
                case PublishPlatform.eds:
                    return new string[] { "01868" };
                case PublishPlatform.evolve:
                    return new string[] { "02599"};
                case PublishPlatform.mulmedia:
                    return new string[] { "02774" };
                default:
                    return new string[] { "0779" };
            }
        }


        //计时器,天数合并
        private void _dispatcherTimer_Tick(object sender, EventArgs e)
        {
            CaculateTime();
        }

        /// <summary>
        /// Counts down to 23:59:59 of the current day. Because the end point lies within today,
        /// Days is 0 here and the first branch formats hours, minutes, seconds and milliseconds. At
        /// 22:30:15.250 the span is 1:29:43.750, which gives "01", "29", "43" and "750". The second
        /// branch would instead show days, hours, minutes and seconds, two digits each.
        /// </summary>
        private void CaculateTime()
        {
            #region 计时(创建新计时)

            DateTime endTimeWatch = DateTime.Today.Add(new TimeSpan(23, 59, 59));
            DateTime nowTimeWatch = DateTime.Now;
            TimeSpan TimeSpanWatch = endTimeWatch - nowTimeWatch;
            // 剩余天
            int DayOfNewTimeWatch = TimeSpanWatch.Days;
            int HourOfNewTimeWatch = TimeSpanWatch.Hours;
            int MinuteOfNewTimeWatch = TimeSpanWatch.Minutes;
            int SeconsOfNewTimeWatch = TimeSpanWatch.Seconds;
            int MilliSecondsOfNewTimeWatch = TimeSpanWatch.Milliseconds;

            if (DayOfNewTimeWatch < 2)
            {
                //天数小于2,将天数转换为小时
                HourOfNewTimeWatch += DayOfNewTimeWatch * 24;
                FirstNum = string.Format("{0:D2}", HourOfNewTimeWatch);
                SecondNum = string.Format("{0:D2}", MinuteOfNewTimeWatch);
                ThirdNum = string.Format("{0:D2}", SeconsOfNewTimeWatch);
                // D3 keeps three digits so the millisecond field does not change width as it
                // counts down.
                FourthNum = string.Format("{0:D3}", MilliSecondsOfNewTimeWatch);
            }
            else
            {
                FirstNum = string.Format("{0:D2}", DayOfNewTimeWatch);
                SecondNum = string.Format("{0:D2}", HourOfNewTimeWatch);
                ThirdNum = string.Format("{0:D2}", MinuteOfNewTimeWatch);
                FourthNum = string.Format("{0:D2}", SeconsOfNewTimeWatch);
            }
            #endregion
        }

        /// <summary>
        /// Null-conditional, so it does nothing if LoadedCommand has not set Window.
        /// </summary>
        private void ClsoeCommandHandler()
        {
            Window?.Close();
        }

        /// <summary>
        /// The async void handler awaits the login flow and closes the window only if the account
        /// is VIP after it. A login that succeeds without VIP leaves the window open.
        /// </summary>
        private async void LoginCommandHandler()
        {
            await AppManager.Current.Account.LoginAsync(null);
            //判断是否登录成功
            if (AppManager.Current.Account.User.IsVip)
            {
                ClsoeCommandHandler();
            }
        }
    }



}

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// The start page view model. Each of its file entry points turns a path into a navigation to
    /// either the CAD view or the image view.
    /// </summary>
    public class DefaultViewModel : UIVm, IDragViewModel
    {

        public ICommand OpenImageCommand { get; set; }

        public ICommand LoadedCommand { get; set; }

        /// <summary>
        /// Receives view type names as strings together with the file path as the parameter.
        /// </summary>
        PictureViewer.Interfaces.INavigateService _navigateService;
        public DefaultViewModel(PictureViewer.Interfaces.INavigateService navigateService)
        {
            _navigateService = navigateService;
            OpenImageCommand = new UICommand(OpenImageCommandHandler);
        }

        /// <summary>
        /// The filter joins each extension list with ";*" behind a leading "*", so list entries
        /// such as ".PNG" become "*.PNG;*.JPG". The first filter is the image filter. Entries must
        /// carry the dot and be upper case to match the ToUpper of Path.GetExtension below.
        /// </summary>
        void OpenImageCommandHandler()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = LanguageHelper.GetValue("SelectPicture");
            dialog.Filter = $"Image File|*{string.Join(";*", SetAssoicateService.extension)}|Cad File|*{string.Join(";*", SetAssoicateService.cadExtension)}";//文件过滤器
            dialog.FilterIndex = 1;
            dialog.Multiselect = false;
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog() == true)
            {
                // Only MagickException is caught; it reports a failed open and shows a localized
                // error. Success is reported after the navigation call returns.
                try
                {
                    // 读取返回文件的路径名
                    if (SetAssoicateService.cadExtension.Contains(Path.GetExtension(dialog.FileName).ToUpper()))
                    {
                        _navigateService.NavigateTo("PictureViewer.View.CADImageView", dialog.FileName);
                    }
                    else
                    {
                        _navigateService.NavigateTo("PictureViewer.View.DisplayImageView", dialog.FileName);
                    }
                    AnalysisReportHelper.Report_OpenFile(Path.GetExtension(dialog.FileName), true);
                }
                catch (MagickException)
                {
                    AnalysisReportHelper.Report_OpenFile(Path.GetExtension(dialog.FileName), false);
                    Growl.Error(LanguageHelper.GetValue("FileNotValid"));
                }
            }
        }

        /// <summary>
        /// Returns at once for an empty array and takes the first argument that names an existing
        /// file. Task.Run only hands the work to Dispatcher.Invoke, so the navigation itself runs
        /// on the UI thread. Unlike the dialog and drag paths, an extension found in neither list
        /// opens nothing.
        /// </summary>
        public async Task LoadedFile(string[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            var path = args.FirstOrDefault(f => File.Exists(f));
            if (!string.IsNullOrEmpty(path))
            {
                //进行阻塞处理，防止某些情况打不开
                await Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            var mainContext = Application.Current.MainWindow?.DataContext as MainWindowViewModel;
                            // Shows the main window first if it has not been loaded yet, so the
                            // navigation has a visible host.
                            if (!Application.Current.MainWindow.IsLoaded)
                            {
                                Application.Current.MainWindow.Show();
                            }
                            //关闭新建文件
                            mainContext.CloseNewLayout();
                            // These two values stop after the window is shown and the new-file
                            // layout is closed, with no navigation.
                            if (path == "Start" || path == "install")
                            {
                                return;
                            }
                            //cad
                            if (SetAssoicateService.cadExtension.Contains(Path.GetExtension(path).ToUpper()))
                            {
                                _navigateService.NavigateTo("PictureViewer.View.CADImageView", path);
                            }
                            //单图
                            else if (SetAssoicateService.extension.Contains(Path.GetExtension(path).ToUpper()))
                            {
                                _navigateService.NavigateTo("PictureViewer.View.DisplayImageView", path);
                            }
                        }
                        catch (MagickException)
                        {
                            Growl.Error(LanguageHelper.GetValue("FileNotValid"));
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Returns true only when the role returned by the A/B test service is "b".
        /// </summary>
        bool SetDataABText()
        {

            if (AppManager.Current.ABTest.GetRole("") == "b")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Ignores a null or empty path. Any non-CAD extension goes to the image view without
        /// checking the image list, and only MagickException is caught. The cast assumes the main
        /// window is a MainWindow whose DataContext is a MainWindowViewModel.
        /// </summary>
        public void LoadDragFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return;
            try
            {
                var mainContext = (MainWindowViewModel)((MainWindow)Application.Current.MainWindow).DataContext;
                //关闭新建文件
                mainContext.CloseNewLayout();
                if (SetAssoicateService.cadExtension.Contains(Path.GetExtension(filePath).ToUpper()))
                {
                    _navigateService.NavigateTo("PictureViewer.View.CADImageView", filePath);
                }
                else
                {
                    _navigateService.NavigateTo("PictureViewer.View.DisplayImageView", filePath);
                }
                AnalysisReportHelper.Report_DragOpenFile(Path.GetExtension(filePath));
            }
            catch (MagickException)
            {
                Growl.Error(LanguageHelper.GetValue("FileNotValid"));
            }
        }




        //预处理CDR，解压后从预览找缩略图
        bool CDRFilePreprocess(ref string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath) && Path.GetExtension(filePath).Equals(".CDR", StringComparison.OrdinalIgnoreCase))
            {
                //尝试
                try
                {
                    // A logged-in VIP can extract any number of files; everyone else is limited by
                    // the stored counter below.
                    if (AppManager.Current.Account.IsLogin && AppManager.Current.Account.User.IsVip)
                    {
                        var destinationDirectory = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}");
                        ZipFile.ExtractToDirectory(filePath, destinationDirectory);
                        var filePath2 = Path.Combine(destinationDirectory, "previews", "thumbnail.png");
                        if (File.Exists(filePath2))
                        {
                            filePath = filePath2;
                        }
                    }
                    else
                    {
                        // The "CDRUseTime" value in the local store counts free extractions; a
                        // missing key counts as 0.
                        int useTime = 0;
                        string userTimeStr;
                        if (StoreEx.TryGet(AppManager.Current.DataManager.LocalStore, "CDRUseTime", out userTimeStr))
                        {
                            useTime = int.Parse(userTimeStr);
                        }
                        // Allows one free use: 0 passes and is saved as 1, and the next call sees
                        // 1, opens the VIP page and returns false.
                        if (useTime < 1)
                        {
                            var destinationDirectory = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}");
                            ZipFile.ExtractToDirectory(filePath, destinationDirectory);
                            var filePath2 = Path.Combine(destinationDirectory, "previews", "thumbnail.png");
                            if (File.Exists(filePath2))
                            {
                                filePath = filePath2;
                            }
                            // Increments only after the extraction has succeeded, because a bad
                            // archive throws before this point.
                            useTime++;
                            AppManager.Current.DataManager.LocalStore.Set("CDRUseTime", useTime.ToString());
                        }
                        else
                        {
                            AnalysisReportHelper.Report_OpenVipPage("加载CDR文件","");
                            PayHelper.OpenVIP(PurchaseSetMenu.VIP, "加载CDR文件", Application.Current.MainWindow);
                            return false;
                        }
                    }
                }
                catch (InvalidDataException)
                {
                    HandyControl.Tools.Extension.DialogExtension.GetResultAsync<bool>
                        (HandyControl.Tools.Extension.DialogExtension.Initialize<AskViewModel>(HandyControl.Controls.Dialog.Show<AskControl>("Main"), v =>
                    {
                        v.NoButtonContent = LanguageHelper.GetValue("No");
                        v.YesButtonContent = LanguageHelper.GetValue("Yes");
                        v.Title = LanguageHelper.GetValue("WrongFormat");
                        v.Content = LanguageHelper.GetValue("NotValidFormat");
                    }));
                    return false;
                }
            }
            return true;
        }

    }
}
