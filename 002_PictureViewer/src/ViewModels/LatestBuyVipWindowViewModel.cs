using System.Threading.Tasks;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using PictureViewer.Enums;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// The default goods window. PayHelper.OpenVIP sets SetMenu before the window is created, and
    /// the page is picked from it then: the VIP goods (NewBuyVip) or the point packs (IntegralVip).
    /// The page loads its goods and QR code and closes this window.
    /// </summary>
    public class LatestBuyVipWindowViewModel : GoodsWindowVmBase
    {
        public static PurchaseSetMenu SetMenu { get; set; }

        public GoodsWindowVmBase Page { get; } = SetMenu == PurchaseSetMenu.Points
            ? (GoodsWindowVmBase)ViewModelLocator.Instance.IntegralVip
            : ViewModelLocator.Instance.NewBuyVip;

        public override string WindowName => Page.WindowName;

        public override async Task LoadedAsync()
        {
            Page.Window = Window;
            await Page.LoadedAsync();
        }

        public override void Unloaded()
        {
            Page.Unloaded();
        }
    }
}
