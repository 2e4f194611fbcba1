/*
 * Drives the VIP purchase window. While loading, it starts a countdown to the end of the day, adds
 * three fixed question-and-answer entries and sets the VIP expiry text. After the base class has
 * loaded the goods, it selects the first entry. Choosing a price while logged in requests a QR
 * code order and shows its image, with three flags switching the view between loading, loaded and
 * error. The base class forwards QR expiry and login-change events here, and this class then
 * requests a new code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Torlavex.AppBase;
using QRCoder;
using System.Windows.Input;
using PictureViewer.Models;
using PictureViewer.Helper;
using System.Windows.Threading;
using System.Collections.Concurrent;
using Torlavex.Common;
using System.Windows.Media;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// Vip购买页
    /// </summary>
    public class VipPrivilegeBuyViewModel : VipViewModelBase
    {
        private bool _isLogin;

        private string _vipExpiredDesc;
        /// <summary>
        /// Countdown digits shown as text; CaculateTime rewrites all four on each timer tick.
        /// </summary>
        private string _firstNum = "0";
        private string _secondNum = "0";
        private string _thirdNum = "0";
        private string _fourthNum = "0";
        /// <summary>
        /// Saving on the selected goods, OrgPrice minus Price, recomputed on every QR order.
        /// </summary>
        private decimal _discount;
        /// <summary>
        /// Holds an amount rather than a flag: the saving on the first goods entry, set once after
        /// loading.
        /// </summary>
        private decimal _isForeverDiscount;
        private ImageSource _qrcodeImage;
        /// <summary>
        /// CreateQrcodeQrderAsync sets LoadingQRCode first and LoadedQRCode when the order
        /// succeeds; the command handler sets LoadErrorQRCode if the call throws.
        /// </summary>
        private bool _loadingQRCode;
        private bool _loadedQRCode;
        private bool _loadErrorQRCode;

        public ObservableCollection<CommentModel> CommentItems { get; set; } = new ObservableCollection<CommentModel>();

        public string FirstNum
        {
            get => _firstNum; set
            {
                this.SetValue(ref _firstNum, value);
            }
        }

        public string SecondNum
        {
            get => _secondNum; set
            {
                this.SetValue(ref _secondNum, value);
            }
        }

        public string ThirdNum
        {
            get => _thirdNum; set
            {
                this.SetValue(ref _thirdNum, value);
            }
        }

        public string FourthNum
        {
            get => _fourthNum; set
            {
                this.SetValue(ref _fourthNum, value);
            }
        }

        public string VipExpiredDesc { get => _vipExpiredDesc; set => this.SetValue(ref _vipExpiredDesc, value); }

        public decimal Discount { get => _discount; set => this.SetValue(ref _discount, value); }

        public decimal IsForeverDiscount { get => _isForeverDiscount; set => this.SetValue(ref _isForeverDiscount, value); }

        public ImageSource QrcodeImage { get => _qrcodeImage; set => this.SetValue(ref _qrcodeImage, value); }

        public bool LoadingQRCode { get => _loadingQRCode; set => this.SetValue(ref _loadingQRCode, value); }

        public bool LoadedQRCode { get => _loadedQRCode; set => this.SetValue(ref _loadedQRCode, value); }

        public bool LoadErrorQRCode { get => _loadErrorQRCode; set => this.SetValue(ref _loadErrorQRCode, value); }

        /// <summary>
        /// Bound to the price choice; it only creates an order, because SelectedGoods is set
        /// elsewhere before it runs.
        /// </summary>
        public ICommand PriceSelectionChangeCommand => EnsureCommand(PriceSelectionChangeCommandHandler);

        /// <summary>
        /// One timer is shared by all instances of this class, and each OnLoadingAsync call adds a
        /// tick handler to it. A 41 ms interval gives about 24 updates a second, enough for the
        /// millisecond digits to keep moving.
        /// </summary>
        private static readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render)
        {
            Interval = TimeSpan.FromMilliseconds(41)
        };

        public VipPrivilegeBuyViewModel()
        {
        }


        protected override Task OnLoadingAsync()
        {

            // The timer starts before the login check, so the countdown runs for logged-out users
            // as well.
            _dispatcherTimer.Tick += _dispatcherTimer_Tick;
            _dispatcherTimer.Start();
            CreateComment();

            // Only logged-in users get text; otherwise VipExpiredDesc stays null. A VIP with no
            // expiry time shows the long date of DateTime.MinValue, because GetValueOrDefault is
            // used.
            if (AppManager.Current.Account.IsLogin)
            {
                VipExpiredDesc = AppManager.Current.Account.User.IsVip ? AppManager.Current.Account.User.VipExpiredTime.GetValueOrDefault().ToLongDateString() : "暂无套餐";
            }
            return Task.CompletedTask;
        }

        protected override Task OnLoadedAsync()
        {
            // The base class adds goods in descending price order before calling this, so the
            // first item is the most expensive. With no goods, SelectedGoods becomes null and the
            // discount is left unchanged.
            var selectGoods = GoodsCollection.FirstOrDefault();
            SelectedGoods = selectGoods;
            if (selectGoods == null)
            {
                return Task.CompletedTask;
            }
            // Example: OrgPrice 199 and Price 99 give 100.
            IsForeverDiscount = selectGoods.OrgPrice - selectGoods.Price;
            return Task.CompletedTask;
        }

        private async void PriceSelectionChangeCommandHandler()
        {
            // A logged-out user gets no order, and the QR flags keep their current values.
            if (!AppManager.Current.Account.IsLogin) return;
            try
            {
                await CreateQrcodeQrderAsync();
            }
            catch (Exception)
            {
                // Any exception, including one from a null SelectedGoods, switches the view to the
                // error state and clears the loading flag.
                LoadErrorQRCode = true;
                LoadingQRCode = false;
                LoadedQRCode = false;
            }
        }

        private async Task CreateQrcodeQrderAsync()
        {
            // The flags are reset before the await, so the view shows loading while the order is
            // requested.
            LoadedQRCode = false;
            LoadErrorQRCode = false;
            LoadingQRCode = true;
            Discount = SelectedGoods.OrgPrice - SelectedGoods.Price;
            // The order uses the selected goods and PayType.PcWxQrcode, and passes this window.
            // The result is kept in CurrentQrcodeModel so that expiry events can be matched
            // against its OutTradeNo.
            CurrentQrcodeModel = await AppManager.Current.Payment.CreateQrcodeOrderAsync(new OrderInfo()
            {
                GoodsId = SelectedGoods.Id,
                PayType = Torlavex.Models.App.PayType.PcWxQrcode
            }, this.Window);
            QrcodeImage = CurrentQrcodeModel.QrcodeImage;
            LoadedQRCode = true;
            LoadingQRCode = false;

        }

        /// <summary>
        /// Adds three fixed entries that all use the same two avatar images. CommentItems is not
        /// cleared first, so each call adds three more.
        /// </summary>
        private void CreateComment()
        {
            CommentItems.Add(new CommentModel { Question = "支持的图片格式多吗，会不会有些图片打不开？", Answer = "这个支持很多格式的，有一些不常见的图片格式也可以打开，问过技术人员，还在不断更新"
            , QuestionImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像39@2x.png"),AnswerImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像42@2x.png") });
            CommentItems.Add(new CommentModel { Question = "这个永久会员是付完钱可以一直使用吗？", Answer = "是呀，我都用好几年了，而且可以在多台电脑上用，我公司电脑上装一个家里装一个哈哈哈"
            , QuestionImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像39@2x.png"),AnswerImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像42@2x.png") }) ;
            CommentItems.Add(new CommentModel { Question = "购买后有新功能需要额外付费吗？", Answer = "我买了之后功能一直在更新，也不需要额外收费，会员可以一直享受新功能的。"
            , QuestionImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像39@2x.png"),AnswerImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像42@2x.png") });
        }

        private void _dispatcherTimer_Tick(object sender, EventArgs e)
        {
            this.CaculateTime();
        }

        /// <summary>
        /// Counts down to 23:59:59 today. Example: at 22:30:15.250 the remainder is 1:29:43.750,
        /// shown as 01, 29, 43 and 750. D2 sets a minimum width, so three-digit milliseconds stay
        /// whole. In the last second before midnight the span is negative, and the milliseconds
        /// come out negative.
        /// </summary>
        private void CaculateTime()
        {
            var endTime = DateTime.Today.Add(new TimeSpan(23, 59, 59));
            var now = DateTime.Now;
            var ts = endTime - now;
            int day = ts.Days;
            int H = ts.Hours;
            int F = ts.Minutes;
            int S = ts.Seconds; //秒
            int MS = ts.Milliseconds; //毫秒

            if (day < 2)
            {
                // Whole days are folded into hours when fewer than two days remain; otherwise the
                // four fields shift to days, hours, minutes and seconds.
                H = H + day * 24;
                FirstNum = string.Format("{0:D2}", H);
                SecondNum = string.Format("{0:D2}", F);
                ThirdNum = string.Format("{0:D2}", S);
                FourthNum = string.Format("{0:D2}", MS);
            }
            else
            {
                FirstNum = string.Format("{0:D2}", day);
                SecondNum = string.Format("{0:D2}", H);
                ThirdNum = string.Format("{0:D2}", F);
                FourthNum = string.Format("{0:D2}", S);
            }
        }


        /// <summary>
        /// Refreshes only when the expired order is the one on screen; expiry of any other order is
        /// ignored.
        /// </summary>
        protected override async Task QrCodeCacheExpired(PayArgs e)
        {
            if (e.OrderInfo.RefOrderId == CurrentQrcodeModel.OutTradeNo)
            {
                await CreateQrcodeQrderAsync();
            }
        }

        /// <summary>
        /// After a login change, creates a first order only if none exists yet, so a later change
        /// keeps the current code.
        /// </summary>
        protected override async Task OnLoginedAsync()
        {
            if (AppManager.Current.Account.IsLogin && CurrentQrcodeModel == null)
            {
                await CreateQrcodeQrderAsync();
            }
        }
    }
}
