/*
 * Code-behind for the main window: once loaded, it shows a product name and icon chosen by package
 * channel, and it refuses to close while an uninstall is running.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using TorlaVex.Config;
using Torlavex.Models.App;

namespace Uninstall
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private string AppUninstallName { get; set; }
        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            AppUninstallName = GetAppName();
            this.AppName.Text = AppUninstallName;

            // Only the BZ channel swaps the icon; every other channel keeps the existing one.
            if (AccountConfig.PackageChannel == PublishPlatform.BZ)
            {
                AppIcon.Source = new BitmapImage(new System.Uri("pack://application:,,,/Uninstall;component/Resources/Icon_YSG.ico"));
            }

        }

        public string GetAppName()
        {
            // The two Qihu channels share one name, BZ has its own, and every other channel gets
            // the default name.
            switch (AccountConfig.PackageChannel)
            {
                case PublishPlatform.QihuIntermodal:
                case PublishPlatform.QihuAlliances:
                    return "幂果看图王";
                case PublishPlatform.BZ:
                    return "看图编辑王";
                default:
                    return "看图王";
            }
        }
            
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            /**
             * 卸载不支持关闭窗口。
             */
            if (ViewModels.UninstallProgressVm.Instance.State == ViewModels.UninstallState.Uninstalling)
            {
                // Cancelling Closing keeps the window open while State is Uninstalling; in any
                // other state the window closes normally.
                e.Cancel = true;
            }
        }
    }
}
