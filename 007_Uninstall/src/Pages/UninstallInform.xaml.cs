/*
 * Code-behind for the uninstall notice page. The constructor only loads its XAML content through
 * InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows.Markup;
using Uninstall.ViewModels;

namespace Uninstall.Pages
{
    /// <summary>
    /// 卸载信息提示页面
    /// </summary>
    public partial class UninstallInform : UserControl
    {
        public UninstallInform()
        {
            InitializeComponent();
        }
    }
}
