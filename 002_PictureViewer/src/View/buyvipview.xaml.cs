using PictureViewer.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// BuyVipView.xaml 的交互逻辑
    /// </summary>
    public partial class BuyVipView : UserControl
    {
        public BuyVipView()
        {
            // Loads this window's markup; it has no content until this runs.
            InitializeComponent();
        }

        private async void BuyVipView_Loaded(object sender, RoutedEventArgs e)
        {
            // Shown as dialog content, not as a goods window, so the offers are loaded here.
            await ((BuyVipViewModel)DataContext).LoadedAsync();
        }
    }
}
