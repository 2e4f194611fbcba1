/*
 * Builds the control from its XAML; no code-behind logic follows.
 */
using System.Windows.Controls;

namespace PictureViewer.Converter.View
{
    public partial class RenameControl : UserControl
    {
        public RenameControl()
        {
            InitializeComponent();
        }
    }
}
