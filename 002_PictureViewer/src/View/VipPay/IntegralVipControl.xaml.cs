using System.Windows.Controls;

namespace PictureViewer.View.VipPay
{
    /// <summary>
    /// Point packs page of the purchase window (IntegralVipVM).
    /// </summary>
    public partial class IntegralVipControl : UserControl
    {
        public IntegralVipControl()
        {
            InitializeComponent();
        }
    }
}
