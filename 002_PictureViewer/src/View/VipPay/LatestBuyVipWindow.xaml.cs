using System.Windows;

namespace PictureViewer.View.VipPay
{
    /// <summary>
    /// The default goods window: the page its view model picks, VIP goods or point packs.
    /// </summary>
    public partial class LatestBuyVipWindow : Window
    {
        public LatestBuyVipWindow()
        {
            InitializeComponent();
        }
    }
}
