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
            // Loads this view's markup; it has no content until this runs.
            InitializeComponent();
        }

        private async void BuyVipView_Loaded(object sender, RoutedEventArgs e)
        {
            // Shown as dialog content, not as a goods window: the hosting window and the offers are
            // handed over here, so CloseCommand closes the dialog.
            var vm = (BuyVipViewModel)DataContext;
            vm.LoadedCommand.Execute(Window.GetWindow(this));
            await vm.LoadedAsync();
        }
    }
}
