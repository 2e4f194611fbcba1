/*
 * Code-behind for the function preview control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// FunctionPreviewView.xaml 的交互逻辑
    /// </summary>
    public partial class FunctionPreviewView : UserControl
    {
        public FunctionPreviewView()
        {
            InitializeComponent();
        }
    }
}
