/*
 * Sells three fixed point packs and shows a payment QR code for the chosen pack and pay type.
 * LoadedAsync loads the goods and wraps each as a PurchaseItem. It marks the item Max() returns as
 * recommended, adds the coupon to it and selects it. Changing SelectedPurchaseItem or Category
 * requests a QR code, but only while logged in, so a login event repeats the request. A dispatcher
 * timer keeps Countdown at the time left until local midnight until Unloaded stops it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Torlavex.AppBase;
using Torlavex.Common;
using Torlavex.Models.App;
using Torlavex.Server;
using Torlavex.Server.Models;
using Torlavex.UI;
using Torlavex.UI.Mvvm;
using PictureViewer.Analysis;
using PictureViewer.Models;

namespace PictureViewer.ViewModels
{
    public class IntegralVipVM : GoodsWindowVmBase
    {
        private DispatcherTimer _dispatcherTimer;
        
        public override string WindowName => "IntegralVip";

        public override bool CanOpen => true;

        private bool _isIntermodaln;
        public bool IsIntermodal
        {
            get => _isIntermodaln;
            set => SetValue(ref _isIntermodaln, value);
        }
        private TimeSpan _countdown;
        public TimeSpan Countdown
        {
            get => _countdown;
            set => SetValue(ref _countdown, value);
        }
        private PurchaseItem _selectedPurchaseItem;

        /// <summary>
        /// LoadGoods adds this amount to the recommended pack's Price and also stores it as that
        /// pack's Discount. It starts at 30, and changing it after the goods load does not reprice
        /// the items already listed.
        /// </summary>
        public int Coupon { get => _coupon; set => SetValue(ref _coupon, value); }

        public PurchaseItem SelectedPurchaseItem
        {
            get => _selectedPurchaseItem;
            set
            {
                // The QR request runs only when SetValue reports a new value, so selecting the
                // same pack again does not create another order.
                if(SetValue(ref _selectedPurchaseItem, value))
                {
                    LoadQRCode();
                }
            }
        }

        private bool _isLoadingPurchaseItemSuccess;
        public bool IsLoadingPurchaseItemSuccess { get => _isLoadingPurchaseItemSuccess; set => SetValue(ref _isLoadingPurchaseItemSuccess, value); }

        private PayType _category;
        private int _coupon = 30;

        public PayType Category
        {
            get => _category; set
            {
                // The same rule applies to the pay type: each real change of Category creates a
                // new order for the selected pack.
                if (SetValue(ref _category, value))
                {
                    LoadQRCode();
                }
            }
        }

        private ImageSource _qrCode;
        public ImageSource QRCode { get => _qrCode; set => SetValue(ref _qrCode, value); }

        public ICommand CloseCommand { get; set; }
        public ICommand LoginCommand { get; set; }

        public ObservableCollection<PurchaseItem> ProductsPurchaseItems { get; set; } = new ObservableCollection<PurchaseItem>();

        public ICommand ContactUsCommand { get; set; }

        public IntegralVipVM()
        {
            CloseCommand = new UICommand(Close);
            LoginCommand = new UICommand(Login);
            ContactUsCommand = new UICommand(ContactUs);
            // 启动倒计时任务
            StartCountdown();
        }

        private void StartCountdown()
        {
            _dispatcherTimer = new DispatcherTimer();
            // The timer ticks every 30 milliseconds and each tick recomputes from the clock. For
            // example, at 23:59:30 midnight is the next day's 00:00, so Countdown becomes
            // 00:00:30.
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 30);
            _dispatcherTimer.Tick += (sender, args) =>
            {
                var nowDateTime = DateTime.Now;
                var midnight = nowDateTime.AddDays(1).Date;
                Countdown = midnight - nowDateTime;
            };

            _dispatcherTimer.Start();
        }

        public override async Task LoadedAsync()
        {
            AnalysisReportHelper.SendAIImageEvent("PointRechargePage");

            // LoadQRCode returns early while logged out, so this handler retries the request after
            // a login; Unloaded removes it again.
            AppManager.Current.Account.LoginStateChanged += Account_LoginStateChanged;
            // Loading the goods selects a pack, which already requests a QR code with the current
            // Category. Setting AliPay afterwards requests another code only if Category held a
            // different value.
            await LoadGoods();
            Category = PayType.AliPay;
            IsIntermodal = true;
        }

        private async void Account_LoginStateChanged(object sender, EventArgs e)
        {
            if (AppManager.Current.Account.IsLogin)
            {
                await LoadQRCode();
            }
        }

        /// <summary>
        /// Called when the window closes: the countdown timer stops and the login handler is
        /// removed, so the closed window's view model is no longer kept alive.
        /// </summary>
        public override void Unloaded()
        {
            _dispatcherTimer.Stop();
            AppManager.Current.Account.LoginStateChanged -= Account_LoginStateChanged;
        }

        void Close()
        {
            Window?.Close();
        }
        void ContactUs()
        {
            new PictureViewer.View.ContactUsView() { Owner = Window }.ShowDialog();
        }

        /// <summary>
        /// 登录
        /// </summary>
        async void Login()
        {
            await AppManager.Current.Account.LoginAsync(null);
            // If the user is a VIP after the login dialog, the window closes. Otherwise it stays
            // open, and a raised LoginStateChanged event loads the QR code.
            if (AppManager.Current.Account.User.IsVip)
            {
                Close();
            }
        }

        /// <summary>
        /// 加载商品
        /// </summary>
        /// <returns></returns>
        private async Task LoadGoods()
        {
            // The whole load, including the awaited server call, runs through UIEx.RunOnUI, so the
            // bound collection and the selection change on the UI thread. Clearing first keeps a
            // reload from duplicating items.
            await UIEx.RunOnUI(async () =>
            {
                ProductsPurchaseItems.Clear();
                GoodsInfo[] goods = null;
                // 积分充值
                goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(new string[] {
                        "01384",
                        "01385",
                        "01386"
                    });

                // If the response is null, the list stays empty, nothing is selected and
                // IsLoadingPurchaseItemSuccess stays false.
                if (goods != null)
                {
                    // 按照价格进行降序排序
                    goods = goods.OrderByDescending(x => x.Price).ToArray();

                    foreach (var item in goods)
                    {
                        ProductsPurchaseItems.Add(RepricingVipProduct(item));
                    }


                    // Max() uses PurchaseItem's own comparison, not the price order above. With
                    // the default Coupon of 30, a pack priced 99 shows Price 129 and Discount 30.
                    var maxPurchaseItem = ProductsPurchaseItems.Max();
                    maxPurchaseItem.IsRecommand = true;

                    maxPurchaseItem.Price += Coupon;
                    maxPurchaseItem.Discount = Coupon;
                    SelectedPurchaseItem = maxPurchaseItem;
                    IsLoadingPurchaseItemSuccess = true;
                }
            });
        }

        private async Task LoadQRCode()
        {
            // If the user is not logged in or no pack is selected, no order is created and the
            // current QRCode stays as it is.
            if (!AppManager.Current.Account.IsLogin || SelectedPurchaseItem == null)
                return;

            OrderInfo order = new OrderInfo();
            // StoreID carries the goods Id copied in RepricingVipProduct, so the order names the
            // selected pack's server goods.
            order.GoodsId = SelectedPurchaseItem.StoreID;
            order.PayType = Category;
            IsIntermodal = true;
            try
            {
                QRCode = (await AppManager.Current.Payment.CreateQrcodeOrderAsync(order, Window)).QrcodeImage;
            }
            catch (Exception ex)
            {
                // The setters do not await this task, so a failed order is logged here, and the
                // previous pack's QR code is cleared rather than left shown for the new selection.
                QRCode = null;
                TorlavexDev.Logger.Error(ex);
            }

        }


        /// <summary>
        /// 将商品组合进行包装
        /// </summary>
        /// <param name="goods"></param>
        /// <returns></returns>
        PurchaseItem RepricingVipProduct(GoodsInfo goods)
        {
            // Keeps the source GoodsInfo in OriginalPrivilegeItem and starts the item
            // unrecommended with Discount01 at 0. Name shows the point count, and SloganText shows
            // Price divided by BuyCount, rounded to two decimals, as a per-point price.
            PurchaseItem purchaseItem = new PurchaseItem()
            {
                OriginalPrivilegeItem = goods,
                VIPType = goods.VipType,
                Description = goods.Desc1,
                Price = goods.Price,
                Discount01 = 0,
                IsRecommand = false,
                Unit = goods.Unit,
                Name = $"{goods.BuyCount}点数",
                StoreID = goods.Id,
                BuyCount = goods.BuyCount,
                SloganText = $"折合: ￥{Math.Round(goods.Price / goods.BuyCount, 2)}元/点"
            };
            return purchaseItem;
        }
    }
}
