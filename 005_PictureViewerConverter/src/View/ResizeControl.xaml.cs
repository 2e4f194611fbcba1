/*
 * Builds the control from its XAML and adds no behaviour in code.
 */
using System.Windows.Controls;

namespace PictureViewer.Converter.View
{
    public partial class ResizeControl : UserControl
    {
        public ResizeControl()
        {
            InitializeComponent();
        }
    }
}
