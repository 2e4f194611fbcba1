/*
 * Builds the control from its XAML and adds no other behaviour in code.
 */
using System.Windows.Controls;

namespace PictureViewer.Converter.View
{
    public partial class SaveFolderControl : UserControl
    {
        public SaveFolderControl()
        {
            InitializeComponent();
        }
    }
}
