/*
 * Code-behind for a user control that only loads its markup and adds no behaviour.
 */
using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// DefaultView.xaml 的交互逻辑
    /// </summary>
    public partial class DefaultView : UserControl
    {
        public DefaultView()
        {
            InitializeComponent();
        }




    }
}
