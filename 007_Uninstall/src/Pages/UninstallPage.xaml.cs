/*
 * Code-behind for the uninstall progress page. The constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows.Markup;
using Uninstall.Utils;
using Uninstall.ViewModels;

namespace Uninstall.Pages
{
    /// <summary>
    /// 卸载进度页面
    /// </summary>
    public partial class UninstallPage : UserControl
    {
        public UninstallPage()
        {
            InitializeComponent();
        }
    }
}
