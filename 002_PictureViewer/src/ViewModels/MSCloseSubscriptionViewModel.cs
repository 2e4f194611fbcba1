/*
 * Lists purchasable goods in a window and starts a Microsoft-store payment for the chosen one.
 * LoadGoodsAsync fetches the goods named by GetItemPriceById, sorts them by Price from high to
 * low, refills GoodsCollection and selects the first. If anything in that fetch throws,
 * ShowDemoGoods fills in three placeholder entries instead. MicrosoftPayCommand passes the
 * selected item's Id and Price to the payment window, and CloseCommand closes the hosting window.
 * CanOpen allows the window only for users who are not permanent VIPs.
 */
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;

using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// 购买微软关闭订阅service的 VM
    /// </summary>
    public class MSCloseSubscriptionViewModel : GoodsWindowVm
    {
        public override bool CanOpen
        {
            get => AppManager.Current.Account.User.IsPermanentVip == false;
        }
        protected override async Task LoadGoodsAsync()
        {

            // The flag is set before the try and cleared after the catch, so it drops on both the
            // success path and the fallback path.
            IsGoodsLoading = true;
            try
            {
                var items = (await AppManager.Current.Payment.GetGoodsByIdsAsync(GetItemPriceById()))
                    .OrderByDescending(p => p.Price)
                    .ToArray();
                GoodsCollection.Clear();
                foreach (var item in items)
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
        protected string[] GetItemPriceById() => new string[] {
            "9ND7BMK68FKG"
        };
        public ICommand MicrosoftPayCommand => this.EnsureCommand(MicrosoftPay);
        public ICommand CloseCommand => this.EnsureCommand(Close);
        private void Close()
        {

            Window?.Close();


        }

        private void MicrosoftPay()
        {
            // Nothing happens when no item is selected or its Id is blank, and the placeholder
            // entries set no Id.
            if (!string.IsNullOrWhiteSpace(SelectedGoods?.Id))
            {
                AppManager.Current.Payment.OpenPayWindowAsync(new OrderInfo
                {
                    PayType = Torlavex.Models.App.PayType.Microsoft,
                    GoodsId = SelectedGoods.Id,
                    Price = SelectedGoods.Price
                });
            }
        }

        protected override void ShowDemoGoods()
        {
            GoodsCollection.Clear();
            // Three entries with dashes and zero prices keep the layout filled when real goods
            // could not be loaded.
            for (var i = 0; i < 3; i++)
            {
                GoodsCollection.Add(new GoodsInfo
                {
                    Name = "------",
                    OrgName = "------",
                    Desc1 = "------",
                    Desc2 = "------",
                    Desc3 = "------",
                    Unit = "￥",
                    Price = 0,
                    OrgPrice = 0,
                });
            }
            SelectedGoods = GoodsCollection.FirstOrDefault();
        }
    }
}
