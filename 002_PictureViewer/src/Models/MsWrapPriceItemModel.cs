using Torlavex.AppBase;

namespace PictureViewer.Models
{
    /// <summary>
    /// An offer as the store purchase lists show it, wrapped from its goods.
    /// </summary>
    public class MsWrapPriceItemModel
    {
        public MsWrapPriceItemModel(GoodsInfo goods)
        {
            Goods = goods;
        }

        public GoodsInfo Goods { get; }

        public string Name => Goods.Name;

        public decimal Price => Goods.Price;

        public decimal OriginalPrice => Goods.OrgPrice;
    }
}
