using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PictureViewer.Helper;
using Torlavex.AppBase;
using Xunit;

namespace PictureViewer.Tests
{
    public class VipTests
    {
        /// <summary>
        /// The goods config CyteRio embeds, read as the analysis/A-B init does, is what the payment
        /// then lists: the VIP goods for the app's platform, and by id the offers and point packs the
        /// purchase view models ask for.
        /// </summary>
        [Fact]
        public async Task GoodsConfigEmbeddedInCyteRioIsWhatThePaymentLists()
        {
            GoodsResourceHelper.PrefixResourcePrefixName = "CyteRio.Resources.Goods.";
            var items = GoodsResourceHelper.GetAllGoodsConfigItems(Assembly.Load("CyteRio"));
            AppManager.Current.Payment.SetGoodsConfig(items);

            var vipGoods = await AppManager.Current.Payment.GetGoodsAsync();
            Assert.Equal(new[] { "01370", "01371", "0776" }, vipGoods.Select(g => g.Id));

            var points = await AppManager.Current.Payment.GetGoodsByIdsAsync("01384", "01385", "01386");
            Assert.Equal(new[] { 100, 300, 1000 }, points.Select(g => g.BuyCount));
            var offers = await AppManager.Current.Payment.GetGoodsByIdsAsync("0779", "02351", "9ND7BMK68FKG");
            Assert.Equal(3, offers.Length);
        }
    }
}
