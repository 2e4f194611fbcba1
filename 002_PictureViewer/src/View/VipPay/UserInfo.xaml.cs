using System.Windows;

namespace PictureViewer.View.VipPay
{
    /// <summary>
    /// The signed-in user's window (UserInfoViewModel), registered as the account's user window.
    /// </summary>
    public partial class UserInfo : Window
    {
        public UserInfo()
        {
            InitializeComponent();
        }
    }
}
