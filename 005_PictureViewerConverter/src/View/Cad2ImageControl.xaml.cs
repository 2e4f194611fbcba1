/*
 * Builds the control from its XAML and adds no behaviour in code.
 */
using System.Windows.Controls;

namespace PictureViewer.Converter.View
{
    public partial class Cad2ImageControl : UserControl
    {
        public Cad2ImageControl()
        {
            InitializeComponent();
        }
    }
}
