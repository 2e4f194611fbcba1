using PictureViewer.SharedControl.UIHelper;
using System.Windows;

namespace PictureViewer.View
{
    /// <summary>
    /// BuyVipView.xaml 的交互逻辑
    /// </summary>
    public partial class BuyVipView : Window
    {
        public BuyVipView()
        {
            // Loads this window's markup; it has no content until this runs.
            InitializeComponent();
        }
    }
}
