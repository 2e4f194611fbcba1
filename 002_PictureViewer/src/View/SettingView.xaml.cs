/*
 * Code-behind for the settings window; it only loads its XAML.
 */
using System.Windows;

namespace PictureViewer.View
{
    /// <summary>
    /// SettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SettingView : Window
    {
        public SettingView()
        {
            InitializeComponent();
        }
    }
}
