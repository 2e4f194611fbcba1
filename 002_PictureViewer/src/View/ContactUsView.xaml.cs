/*
 * Shows a contact window owned by the main window. For builds whose package channel is YSG, it
 * replaces the account name text and QR-code image with channel-specific ones.
 */
using TorlaVex.Config;
using Torlavex.Models.App;
using System;
using System.Windows;

namespace PictureViewer.View
{
    /// <summary>
    /// ContactUsView.xaml 的交互逻辑
    /// </summary>
    public partial class ContactUsView : Window
    {
        private static ContactUsView _instance;

        /// <summary>
        /// Each access makes a new Lazy, but the factory reuses _instance once created, so the same
        /// window is returned every time.
        /// </summary>
        internal static Lazy<ContactUsView> Instance 
            => new Lazy<ContactUsView>(() => _instance ?? (_instance = new ContactUsView()));

        public ContactUsView()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;

            // Other channels keep whatever the controls hold after InitializeComponent.
            if (AccountConfig.PackageChannel == PublishPlatform.YSG)
            {
                this.OfficialAccountsName.Text = "“PC办公助手”";
                this.OfficialAccountsCode.Source = Helper.ImageSourceHelper.GetBitImageSource("pack://application:,,,/PictureViewer;component/Resources/Img/serviceman-wx-qrcode-ysg.png");
            }
        }
    }
}
