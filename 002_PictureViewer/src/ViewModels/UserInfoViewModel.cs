/*
 * Shows the signed-in account's user and its VIP end date, and logs out after closing the window
 * passed as the command's parameter.
 */
using System.Windows;
using System.Windows.Input;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.UI.Mvvm;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// 用户信息：账号、会员到期时间与退出登录
    /// </summary>
    public class UserInfoViewModel : UIVm
    {
        public User User => AppManager.Current.Account.User;

        /// <summary>
        /// A VIP user with no end time shows DateTime's default date, not the fixed text.
        /// </summary>
        public string VipExpiredDesc => User.IsVip ? User.VipExpiredTime.GetValueOrDefault().ToLongDateString() : "暂无套餐";

        public ICommand LogoutCommand => EnsureCommand<Window>(LogoutCommandHandler);

        private async void LogoutCommandHandler(Window window)
        {
            window?.Close();
            await AppManager.Current.Account.LogoutAsync();
        }
    }
}
