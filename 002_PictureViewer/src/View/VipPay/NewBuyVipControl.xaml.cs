using System.Windows.Controls;

namespace PictureViewer.View.VipPay
{
    /// <summary>
    /// VIP goods page of the purchase window (NewBuyVipControlViewModel).
    /// </summary>
    public partial class NewBuyVipControl : UserControl
    {
        public NewBuyVipControl()
        {
            InitializeComponent();
        }
    }
}
