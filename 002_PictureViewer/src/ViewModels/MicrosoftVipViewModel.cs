/*
 * Offers the three goods listed by GetItemPriceById for purchase through the Microsoft payment
 * flow. LoadGoodsAsync fetches them, orders them by Price descending, replaces GoodsCollection and
 * selects the most expensive. Any exception during that fetch switches to three placeholder
 * entries from ShowDemoGoods. MicrosoftPayCommand opens the payment window with the selected
 * item's Id and Price, and CloseCommand closes the window. CanOpen refuses to open for users who
 * are already permanent VIPs.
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
    /// 购买永久vip的VM
    /// </summary>
    public class MicrosoftVipViewModel : GoodsWindowVm
    {

        public override bool CanOpen
        {
            get => AppManager.Current.Account.User.IsPermanentVip == false;
        }
        protected override async Task LoadGoodsAsync()
        {

            // The flag is raised before the fetch and lowered after the try/catch, so it clears
            // whether real goods or placeholder goods end up shown.
            IsGoodsLoading = true;
            try
            {
                // A null result makes OrderByDescending throw, which lands in the catch and shows
                // the placeholders.
                var items = (await AppManager.Current.Payment.GetGoodsByIdsAsync(GetItemPriceById()))
                    .OrderByDescending(p => p.Price)
                    .ToArray();
                GoodsCollection.Clear();
                foreach (var item in items)
                {
                    GoodsCollection.Add(item);
                }
                // FirstOrDefault leaves SelectedGoods null when the service returns an empty list.
                SelectedGoods = GoodsCollection.FirstOrDefault();
            }
            catch
            {
                ShowDemoGoods();
            }
            IsGoodsLoading = false;
        }
        protected string[] GetItemPriceById() => new string[] {
            "9ND7BMNR226V",
            "9ND7BMNR2253",
            "9ND7BMNR2256",
        };
        public ICommand MicrosoftPayCommand => this.EnsureCommand(MicrosoftPay);
        public ICommand CloseCommand => this.EnsureCommand(Close);
        private void Close()
        {

            Window?.Close();


        }

        private void MicrosoftPay()
        {
            // A missing selection or a blank Id skips payment, and placeholder goods set no Id, so
            // they never reach the payment window.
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
