/*
 * Code-behind for the confirmation page. The constructor builds the XAML content, decides whether
 * the shared view model's IsRoleB is set, and shows or collapses pickerBtn to match. It reads a
 * VIP flag from a per-user registry key through FileHelper.GetUserMessageIsVip.
 */
using Microsoft.Win32;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Uninstall.Utils;
using Uninstall.ViewModels;

namespace Uninstall.Pages
{
    /// <summary>
    /// 卸载确认页面
    /// </summary>
    public partial class UninstallConfirmationPage : UserControl
    {
        public UninstallConfirmationPage()
        {
            this.InitializeComponent();
            var userInfoIsVip = FileHelper.GetUserMessageIsVip(@"HKEY_CURRENT_USER\Software\TorlaVex\");
            // IsRoleB is true only when FileHelper.IsRoleDejude returns true and the registry flag
            // is not set. Every other case sets it to false.
            if (FileHelper.IsRoleDejude() && !userInfoIsVip)
            {
                UninstallProgressVm.Instance.IsRoleB = true;
            }
            else
            {
                UninstallProgressVm.Instance.IsRoleB = false;
            }

            pickerBtn.Visibility = UninstallProgressVm.Instance.IsRoleB ? Visibility.Visible : Visibility.Collapsed;

        }
    }
}
