using System;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.UI.Mvvm;

namespace PictureViewer.Models
{
    /// <summary>
    /// One pack in the points purchase list, wrapped from its goods. Packs compare by the points
    /// they carry, so Max() picks the biggest pack whatever the display order.
    /// </summary>
    public class PurchaseItem : UIVm, IComparable<PurchaseItem>, IComparable
    {
        private decimal _price;
        private decimal _discount;
        private bool _isRecommand;

        public GoodsInfo OriginalPrivilegeItem { get; set; }

        public VipType VIPType { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Unit { get; set; }

        public string StoreID { get; set; }

        public int BuyCount { get; set; }

        public string SloganText { get; set; }

        public decimal Discount01 { get; set; }

        public decimal Price { get => _price; set => SetValue(ref _price, value); }

        public decimal Discount { get => _discount; set => SetValue(ref _discount, value); }

        public bool IsRecommand { get => _isRecommand; set => SetValue(ref _isRecommand, value); }

        public int CompareTo(PurchaseItem other)
        {
            return other == null ? 1 : BuyCount.CompareTo(other.BuyCount);
        }

        int IComparable.CompareTo(object obj)
        {
            return CompareTo(obj as PurchaseItem);
        }
    }
}
