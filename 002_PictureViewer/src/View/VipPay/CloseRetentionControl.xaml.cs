using System.Windows;

namespace PictureViewer.View.VipPay
{
    /// <summary>
    /// Offer shown after a goods window closes unpaid (CloseRetentionViewModel).
    /// </summary>
    public partial class CloseRetentionControl : Window
    {
        public CloseRetentionControl()
        {
            InitializeComponent();
        }
    }
}
