/*
 * Drives a retention offer shown when the user closes the app. It loads one goods item chosen by
 * publish platform, fills in its display price fields, and can create a QR-code payment order for
 * it. A static timer, shared by every instance, calls CaculateTime to refresh a countdown to
 * 23:59:59 today, split into four digit strings for the view. Exit closes the window and sets the
 * app's GiveUpUninstall flag; Close only closes it.
 */
using CommunityToolkit.Mvvm.Input;
using GalaSoft.MvvmLight.Messaging;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using PictureViewer.Helper;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace PictureViewer.ViewModels
{
    public class CloseAppRetentionViewModel : GoodsWindowVm
    {
        /// <summary>
        /// About 24 ticks per second at render priority, which is fast enough for the milliseconds
        /// digit to look continuous.
        /// </summary>
        private static readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render)
        {
            Interval = TimeSpan.FromMilliseconds(41)
        };

        public CloseAppRetentionViewModel()
        {
            // Each new instance adds its own handler to the shared static timer, and starting it
            // again has no effect while it is already running.
            _dispatcherTimer.Tick += DispatcherTimer_Tick;
            _dispatcherTimer.Start();

            CloseCommand = new RelayCommand(Close);
            ExitCommand = new RelayCommand(Exit);
        }

        public RelayCommand CloseCommand { get; set; }
        public RelayCommand ExitCommand { get; set; }
        private void Close() => Window?.Close();

        private void Exit()
        {
            Window?.Close();
            // Set after the window is closed; Close leaves this flag unchanged.
            TorlavexApp.Current.GiveUpUninstall = true;
        }

        protected override async Task LoadGoodsAsync()
        {
            if (IsInDesignMode)
                return;

            IsGoodsLoading = true;

            try
            {
                // The id array comes from the platform switch, and only the first returned item is
                // used.
                var goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(GetItemPriceById());
                var goodsInfo = goods?.FirstOrDefault();
                // The original price is shown as price plus both discounts. Example: price 18,
                // coupon 10, stacking 2 gives 30, and the per-day text is 18/30 = 0.6.
                goodsInfo.OrgPrice = goodsInfo.Price + Coupon + CouponStacking;
                goodsInfo.Name = "月度VIP";
                goodsInfo.Desc1 = string.Format("低至￥{0}/天", Math.Round(goodsInfo.Price / 30, 2));
                // If no goods come back, the property writes throw, and the empty catch ends the
                // load without selecting anything; the finally still clears the loading flag.
                SelectGoods(goodsInfo);
            }
            catch
            {
            }
            finally
            {
                IsGoodsLoading = false;
            }
        }


        protected override async Task LoadQrcodeAsync()
        {
            // An order is created only for a logged-in user in QR pay mode with a selected goods
            // item that has an id; otherwise the current image stays.
            if (AppManager.Current.Account.IsLogin && IsQrcodePayMode)
            {
                if (!string.IsNullOrWhiteSpace(SelectedGoods?.Id))
                {
                    IsQrcodeLoading = true;
                    QrcodeError = false;

                    try
                    {
                        var qrcodeInfo = await AppManager.Current.Payment.CreateQrcodeOrderAsync(new OrderInfo
                        {
                            GoodsId = SelectedGoods.Id,
                            PayType = GetPayTypeInfo().PayType,
                            Price = SelectedGoods.Price,
                            GoodsType = SelectedGoods.GoodsType,
                            BuyCount = SelectedGoods.BuyCount,
                            FunctionId = SelectedGoods.FunctionId,
                            Source = PayHelper.Source
                        }, Window);
                        // On any failure the image is cleared and QrcodeError is set so the view
                        // can show an error state.
                        QrcodeImage = qrcodeInfo.QrcodeImage;
                    }
                    catch
                    {
                        QrcodeImage = null;
                        QrcodeError = true;
                    }

                    // Reached on success and failure alike, because the catch swallows every
                    // exception.
                    IsQrcodeLoading = false;
                }
            }
        }

        private string[] GetItemPriceById()
        {
            var platform = AppManager.Current.AppInfo.Platform;
            // Each listed platform maps to a fixed one-element id array; the returned strings are
            // passed unchanged to GetGoodsByIdsAsync.
            switch (platform)
            {
                case PublishPlatform.Win32:
                    return new string[] { "" };
                case PublishPlatform.MsStore:
                    return new string[] { "" };
                case PublishPlatform.AppleStore:
                    return new string[] { "02356" };
                case PublishPlatform.CdnPlus:
                    return new string[] { "02388" };
                case PublishPlatform.DeliCcwinIo:
                    return new string[] { "" };
                case PublishPlatform.HaocAppssoCom:
                    return new string[] { "02389" };
                case PublishPlatform.Xiazaiba:
                    return new string[] { "02354" };
                case PublishPlatform.Appinn:
                    return new string[] { "02353" };
                case PublishPlatform.KkSandbox:
                    return new string[] { "02352" };
                case PublishPlatform.Appstorm:
                    return new string[] { "02355" };
                case PublishPlatform.RuanJianJiaoChenG:
                    return new string[] { "02351" };
                case PublishPlatform.TapTap:
                    return new string[] { "02676" };
                case PublishPlatform.Goswin:
                    return new string[] { "02776" };
                default:
                    // Unlisted platforms with enum values from 5 to 31 share one entry, and all
                    // others fall back to the last entry.
                    if ((int)platform > 4 && (int)platform < 32)
                        return new string[] { "" };
                    return new string[] { "02351" };
            }
        }

        /// <summary>
        /// 优惠券
        /// </summary>
        private int _coupon;
        public int Coupon
        {
            get => _coupon;
            set => SetValue(ref _coupon, value);
        }

        /// <summary>
        /// 优惠叠加
        /// </summary>
        private decimal _couponStacking;
        public decimal CouponStacking
        {
            get => _couponStacking;
            set => SetValue(ref _couponStacking, value);
        }

        /// <summary>
        /// 优惠倒计时
        /// </summary>
        private string _firstNum = "0";
        public string FirstNum
        {
            get => _firstNum;
            set => SetValue(ref _firstNum, value);
        }
        private string _secondNum = "0";
        public string SecondNum
        {
            get => _secondNum;
            set => SetValue(ref _secondNum, value);
        }
        private string _thirdNum = "0";
        public string ThirdNum
        {
            get => _thirdNum;
            set => SetValue(ref _thirdNum, value);
        }
        private string _fourthNum = "0";
        public string FourthNum
        {
            get => _fourthNum;
            set => SetValue(ref _fourthNum, value);
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            CaculateTime();
        }

        private void CaculateTime()
        {
            // 表示当前时间的最后23点59分59秒
            var Next_First_Time = DateTime.Today.Add(new TimeSpan(23, 59, 59));
            var Now = DateTime.Now;  // DateTime.Now当前时间 DateTime.Today今天时间
            var TimeDifference = Next_First_Time - Now;
            var d = TimeDifference.Days;  // 天
            var h = TimeDifference.Hours; // 小时
            var min = TimeDifference.Minutes;
            var s = TimeDifference.Seconds;
            var ms = TimeDifference.Milliseconds;
            // For gaps under two days, days are folded into hours and the fourth field shows
            // three-digit milliseconds. Example: at 22:30:00.000 the gap is 1:29:59, shown as 01,
            // 29, 59, 000.
            if (d < 2)
            {
                h = h + d * 24;
                FirstNum = string.Format("{0:D2}", h);
                SecondNum = string.Format("{0:D2}", min);
                ThirdNum = string.Format("{0:D2}", s);
                FourthNum = string.Format("{0:D3}", ms);
            }
            else
            {
                // For two days or more, the fields shift to days, hours, minutes and seconds.
                FirstNum = string.Format("{0:D2}", d);
                SecondNum = string.Format("{0:D2}", h);
                ThirdNum = string.Format("{0:D2}", min);
                FourthNum = string.Format("{0:D2}", s);
            }
        }
    }
}
