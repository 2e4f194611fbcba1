/*
 * Code-behind for a user control that selects the first entry of its combo box whenever it loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// PictureConversion.xaml 的交互逻辑
    /// </summary>
    public partial class PictureConversion : UserControl
    {
        public PictureConversion()
        {
            InitializeComponent();
            // Loaded can fire again each time the control re-enters a visual tree, so the
            // selection is reset to the first entry every time.
            Loaded += PictureConversion_Loaded;
        }

        private void PictureConversion_Loaded(object sender, RoutedEventArgs e)
        {
            allComboBox.SelectedIndex = 0;
        }

        private void dg_Drop(object sender, DragEventArgs e)
        {
           
        }
    }
}
