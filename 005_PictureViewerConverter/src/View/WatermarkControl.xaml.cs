/*
 * Loads the XAML of a watermark user control and holds no logic of its own.
 */
using System.Windows.Controls;

namespace PictureViewer.Converter.View
{
    public partial class WatermarkControl : UserControl
    {
        public WatermarkControl()
        {
            InitializeComponent();
        }
    }
}
