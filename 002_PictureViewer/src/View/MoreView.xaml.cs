using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// MoreView.xaml 的交互逻辑
    /// </summary>
    public partial class MoreView : UserControl
    {
        public MoreView()
        {
            InitializeComponent();
        }
    }
}
