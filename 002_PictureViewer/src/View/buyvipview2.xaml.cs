/*
 * Code-behind for a window; it only loads its markup and adds no behaviour of its own.
 */
using System.Windows;

namespace PictureViewer.View
{
    /// <summary>
    /// BuyVipView2.xaml 的交互逻辑
    /// </summary>
    public partial class BuyVipView2 : Window
    {
        public BuyVipView2()
        {
            InitializeComponent();
        }

    }


}
