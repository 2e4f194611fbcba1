/*
 * Code-behind for a window whose constructor only loads its markup, with no added logic.
 */
using System.Windows;

namespace PictureViewer.View
{
    /// <summary>
    /// ChangeSaveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeSaveWindow : Window
    {
        public ChangeSaveWindow()
        {
            InitializeComponent();
        }
    }
}
