/*
 * Builds the control from its XAML and adds no behaviour in code.
 */
using System.Windows.Controls;

namespace PictureViewer.Converter.View
{
    public partial class ToPdfControl : UserControl
    {
        public ToPdfControl()
        {
            InitializeComponent();
        }
    }
}
