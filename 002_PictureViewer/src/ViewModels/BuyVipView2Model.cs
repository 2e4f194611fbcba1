/*
 * Drives a VIP purchase page that pays by QR code. Loading copies the login state and user name
 * from AppManager's account, and once the page has loaded the first goods item is selected.
 * Selecting a price or changing the pay channel computes the discount and requests a new QR order
 * from the payment service. The returned model is kept in CurrentQrcodeModel and its image is
 * shown. The QrCodeCacheExpired and OnLoginedAsync overrides reissue the order when the expired
 * order is the current one, or when a user logs in and no code exists yet.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using Torlavex.AppBase;
using Torlavex.Models;
using Torlavex.Models.App;
using static PictureViewer.Tool.Help.LanguageHelper;

namespace PictureViewer.ViewModels
{
    public class BuyVipView2Model : VipViewModelBase
    {
        private string _userName;
        public ICommand SelectedPriceCommand =>
            EnsureCommand(() => SelectedPriceCommandHandlerAsync());

        public ICommand ChangedPayChannelCommand =>
            EnsureCommand(ChangedPayChannelCommandHandler);



        private bool _isShowWeChatAlipayRadioButton;
        public bool IsShowWechatAlipayRadioButton
        {
            get => _isShowWeChatAlipayRadioButton;
            set => SetValue(ref _isShowWeChatAlipayRadioButton, value);
        }

        private ImageSource _qRCodeSource;
        public ImageSource QRCodeSource
        {
            get => _qRCodeSource;
            set => SetValue(ref _qRCodeSource, value);
        }

        private bool _loadedQRCode;

        private bool _loadingQRCode;
        public bool LoadingQRCode
        {
            get => _loadingQRCode;
            set => SetValue(ref _loadingQRCode, value);
        }

        private decimal _discount;
        public decimal Discount
        {
            get => _discount;
            set => SetValue(ref _discount, value);
        }

        public bool LoadedQRCode
        {
            get => _loadedQRCode;
            set => SetValue(ref _loadedQRCode, value);
        }
        private bool _loadErrorQRCode;
        public bool LoadErrorQRCode
        {
            get => _loadErrorQRCode;
            set => SetValue(ref _loadErrorQRCode, value);
        }
        public string UserName
        {
            get => _userName;
            set => SetValue(ref _userName, value);
        }

        private bool _isWechatPayChannel;
        public bool IsWechatPayChannel
        {
            get => _isWechatPayChannel;
            set => SetValue(ref _isWechatPayChannel, value);
        }

        protected override Task OnLoadedAsync()
        {
            // Starts with the channel radio buttons hidden; a goods item is selected only when the
            // collection is non-empty.
            IsShowWechatAlipayRadioButton = false;
            GoodsInfo goods;
            if ((goods = GoodsCollection.FirstOrDefault()) != null)
            {
                this.SelectedGoods = goods;
            }
            return Task.CompletedTask;
        }

        protected override Task OnLoadingAsync()
        {
            IsLogin = AppManager.Current.Account.IsLogin;
            if (AppManager.Current.Account.IsLogin)
            {
                UserName = AppManager.Current.Account.IsLogin ? AppManager.Current.Account.User.Name : "未登录";
            }        
            return Task.CompletedTask;
        }

        /// <summary>
        /// Declared async void so it can serve as a command handler; every exception from the
        /// discount step or from order creation is caught here and reported to analytics, so none
        /// escapes to the command.
        /// </summary>
        private async void SelectedPriceCommandHandlerAsync()
        {
            try
            {
                // The discount is the original price minus the sale price, so OrgPrice 30 and
                // Price 20 give Discount 10; the price is computed before the order request, so it
                // shows even if the request fails.
                Discount = SelectedGoods.OrgPrice - SelectedGoods.Price;
                await CreateQrcodeOrderAsync();
            }
            catch (Exception e)
            {
                AppManager.Current.Analysis.SendExceptionEvent(e);
            }
        }

        private async Task CreateQrcodeOrderAsync()
        {
            // The order carries the selected goods id and pay type Lpay; the payment service
            // returns the QR model that all later expiry checks compare against.
            var order = new OrderInfo()
            {
                GoodsId = SelectedGoods.Id,
                PayType = PayType.Lpay
            };
            CurrentQrcodeModel = await AppManager.Current.Payment.CreateQrcodeOrderAsync(order, Window);
            QRCodeSource = CurrentQrcodeModel.QrcodeImage;
        }

        /// <summary>
        /// A channel change reuses the price-selection path, so it recomputes the discount and
        /// issues a fresh order.
        /// </summary>
        private void ChangedPayChannelCommandHandler()
        {
            SelectedPriceCommandHandlerAsync();
        }

        protected override async Task QrCodeCacheExpired(PayArgs e)
        {
            // Regenerates only when the expired order's RefOrderId matches the OutTradeNo of the
            // code on screen, so expiry of an older order does not replace the current code.
            if (e.OrderInfo.RefOrderId == CurrentQrcodeModel.OutTradeNo)
            {
                await CreateQrcodeOrderAsync();
            }
        }

        protected override async Task OnLoginedAsync()
        {
            // After login, an order is created only if none exists yet, so a code that was already
            // fetched is not requested twice.
            if (AppManager.Current.Account.IsLogin && CurrentQrcodeModel == null)
            {
                await CreateQrcodeOrderAsync();
            }
        }
    }
}
