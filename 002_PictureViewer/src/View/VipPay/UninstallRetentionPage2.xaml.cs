using System.Windows;

namespace PictureViewer.View.VipPay
{
    /// <summary>
    /// Uninstall retention offer (UninstallRetention2Vm).
    /// </summary>
    public partial class UninstallRetentionPage2 : Window
    {
        public UninstallRetentionPage2()
        {
            InitializeComponent();
        }
    }
}
