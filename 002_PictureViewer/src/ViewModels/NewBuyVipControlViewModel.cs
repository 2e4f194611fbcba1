/*
 * Drives a VIP purchase window with a running promotion countdown, fixed customer comments and
 * discounted goods. The constructor restores the countdown from local storage, fills CommentItems
 * and hooks the shared timer, which ticks the countdown down. LoadGoodsAsync gets goods from
 * LoadGoods, which picks IDs by platform and A/B test role. UpdateGoods then rewrites names,
 * descriptions and original prices, and the goods are shown sorted by Price with the first one
 * selected. Closing stores the current countdown so the next window resumes from it, and a login
 * that yields a VIP also closes the window.
 */
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using PictureViewer.Helper;
using PictureViewer.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace PictureViewer.ViewModels
{
    public class NewBuyVipControlViewModel : GoodsWindowVm
    {

		/// <summary>
		/// The timer is static, so every instance shares it, and each new view model adds its own
		/// Tick handler and calls Start again. An interval of 41 ms gives about 24 updates per
		/// second.
		/// </summary>
		private static readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render)
		{
			Interval = TimeSpan.FromMilliseconds(41)
		};
		private TimeSpan _countdown;
        private PurchaseItem _selectedPurchaseItem;
        private const string TimeLeftKey = "TimeLeft";
        public ObservableCollection<CommentModel> CommentItems { get; set; }
			= new ObservableCollection<CommentModel>();
		public TimeSpan Countdown { get => _countdown; set => this.SetValue(ref _countdown, value); }
        /// <summary>
        /// 优惠钱数
        /// </summary>
		public int Coupon { get => _coupon; set => this.SetValue(ref _coupon, value); }
		public ICommand LoginCommand { get; set; }
		public ICommand CloseCommand { get; set; }

        public override string WindowName
        {
            get
            {
                return "NewBuyVipWindow";
            }
        }
        /// <summary>
        /// Defaults to 30 and is read by UpdateGoods when it builds the permanent item's original
        /// price and discount text.
        /// </summary>
        private int _coupon=30;

        public NewBuyVipControlViewModel()
		{
			
            // A value stored by an earlier close wins; otherwise the countdown starts at 23:59:59.
            if (AppManager.Current.DataManager.LocalStore.TryGet<TimeSpan>(TimeLeftKey, out var countdown))
			{
				_countdown = countdown;
			}
			else
			{
				_countdown = new TimeSpan(23, 59, 59);
			}
			CreateComment();
			_dispatcherTimer.Tick += _dispatcherTimer_Tick;
			_dispatcherTimer.Start();
			LoginCommand = this.EnsureCommand(LoginCommandHandler);
			CloseCommand = this.EnsureCommand(CloseCommandHandler);
		}

        protected override async Task LoadGoodsAsync()
        {

			// In the designer no service calls are made and the collection is left as it is.
			if (IsInDesignMode)
			{
				return;
			}
			IsGoodsLoading = true;
			try
			{

				var items = await LoadGoods();
                    // This runs on the fetched objects before sorting, and a null result makes its
                    // foreach throw, which the catch turns into placeholder goods.
                    UpdateGoods(items);
				var sortedItems = items.OrderByDescending(p => p.Price).ToArray();
				GoodsCollection.Clear();
				foreach (var item in sortedItems)
				{
					GoodsCollection.Add(item);
				}
				SelectedGoods = GoodsCollection.FirstOrDefault();
			}
			catch
			{
				ShowDemoGoods();
			}
			IsGoodsLoading = false;
		}

        protected virtual void UpdateGoods(GoodsInfo[] goods)
        {
            foreach (var item in goods)
            {
                switch (item.VipType)
                {
                    
                    // Year and month items get OrgPrice equal to Price, so no markdown shows, plus
                    // a per-day price rounded to two decimals: a yearly Price of 365 shows 1, and
                    // a monthly Price of 30 also shows 1.
                    case VipType.Year:
                        item.OrgPrice = item.Price;
                        item.Name = "年度会员";
                        item.Desc1 = $"低至￥{Math.Round(item.Price / 365, 2)}/天";
                        break;
                    case VipType.Month:
                        item.OrgPrice = item.Price ;
                        item.Name = "月度会员";
                        item.Desc1 = $"低至￥{Math.Round(item.Price / 30, 2)}/天";
                        break;
                    case VipType.Permanent:
                        // The original price is raised by Coupon, so with the default of 30 a
                        // Price of 98 gives an OrgPrice of 128, and Desc2 shows a reduction of 30.
                        item.OrgPrice = item.Price + Coupon;
                        item.Name = "永久会员";
                        item.Desc1 = "永久尊享";
                        item.Desc2 = $"立减{Coupon}";
                        item.Recommended = true;
                        break;
                    

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Adds three fixed question-and-answer entries, each using the same pair of avatar images
        /// loaded from application resources.
        /// </summary>
        public  void CreateComment()
        {
            CommentItems.Add(new CommentModel
            {
                Question = "支持的图片格式多吗，会不会有些图片打不开？",
                Answer = "这个支持很多格式的，有一些不常见的图片格式也可以打开，问过技术人员，还在不断更新",
                QuestionImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像39@2x.png"),
                AnswerImage= ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像42@2x.png")
            });
			
            CommentItems.Add(new CommentModel
            {
                Question = "这个永久会员是付完钱可以一直使用吗？",
                Answer = "是呀，我都用好几年了，而且可以在多台电脑上用，我公司电脑上装一个家里装一个哈哈哈",
                QuestionImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像39@2x.png"),
                AnswerImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像42@2x.png")
            });
            CommentItems.Add(new CommentModel
            {
                Question = "购买后有新功能需要额外付费吗？",
                Answer = "我买了之后功能一直在更新，也不需要额外收费，会员可以一直享受新功能的。",
                QuestionImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像39@2x.png"),
                AnswerImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/头像42@2x.png")
            });


        }

        private void _dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Each tick removes one interval, 41 ms, from the countdown.
            Countdown = Countdown.Subtract(_dispatcherTimer.Interval);
            // Within two intervals of zero the countdown jumps to six hours instead of going
            // negative: for example, 100 ms minus 41 leaves 59 ms, which is at most 82, so it
            // resets.
            if (Countdown <= TimeSpan.FromMilliseconds(82))
            {
                Countdown = TimeSpan.FromHours(6);
            }
        }

        private async Task<GoodsInfo[]> LoadGoods()
        {
            GoodsInfo[] result = null;
            if (AppManager.Current.AppInfo.Platform == Torlavex.Models.App.PublishPlatform.PictureViewer_Microsoft)
            {
                // Only the Microsoft platform build uses the PriceTest_1112 experiment. Roles b, a
                // and c each map to a different set of three goods IDs, and any other role gets
                // the same set as b.
                if (AppManager.Current.ABTest.IsRole("PriceTest_1112", "b"))
                {
                    result = await AppManager.Current.Payment.GetGoodsByIdsAsync("01370", "01371", "0776");
                }
                else if (AppManager.Current.ABTest.IsRole("PriceTest_1112", "a"))
                {
                    result = await AppManager.Current.Payment.GetGoodsByIdsAsync("0776", "0777", "0778");
                }
                else if (AppManager.Current.ABTest.IsRole("PriceTest_1112", "c"))
                {
                    result = await AppManager.Current.Payment.GetGoodsByIdsAsync("01644", "01642", "01645");
                }
                else
                {
                    result = await AppManager.Current.Payment.GetGoodsByIdsAsync("01370", "01371", "0776");
                }
            }
            else
            {
                // Other platforms load the service's full goods list instead of fixed IDs.
                result = await AppManager.Current.Payment.GetGoodsAsync();
            }
            return result;
        }


        private async void LoginCommandHandler()
        {
            await AppManager.Current.Account.LoginAsync();
            // Closing goes through CloseCommandHandler, so the countdown is saved on this path
            // too.
            if (AppManager.Current.Account.User.IsVip)
            {
                CloseCommandHandler();
            }
        }

        private void CloseCommandHandler()
        {
            // Saving under TimeLeftKey before closing lets the next constructor resume the
            // countdown from this value.
            AppManager.Current.DataManager.LocalStore.Set(TimeLeftKey, Countdown);
            Window?.Close();
        }
    }
}
