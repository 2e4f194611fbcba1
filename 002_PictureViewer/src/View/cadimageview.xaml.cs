using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// CADImageView.xaml 的交互逻辑
    /// </summary>
    public partial class CADImageView : UserControl
    {
        public CADImageView()
        {
            // Builds the XAML tree; the wfh field stays null until this returns.
            InitializeComponent();
        }
    }
}
