/*
 * Builds the control from its XAML; no code-behind logic follows.
 */
using System.Windows.Controls;

namespace PictureViewer.Converter.View
{
    public partial class ToWordControl : UserControl
    {
        public ToWordControl()
        {
            InitializeComponent();
        }
    }
}
