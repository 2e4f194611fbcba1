/*
 * Code-behind for the page shown after uninstalling. Its constructor only builds the XAML-defined
 * content through InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Uninstall.Utils;
using Uninstall.ViewModels;

namespace Uninstall.Pages
{
    /// <summary>
    /// 卸载完成页面
    /// </summary>
    public partial class UninstallCompletedPage : UserControl
    {
        public UninstallCompletedPage()
        {
            InitializeComponent();
        }
    }
}
