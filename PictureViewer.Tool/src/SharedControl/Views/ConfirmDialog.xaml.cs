using System.Windows;

namespace PictureViewer.SharedControl.Views
{
    /// <summary>
    /// Asks the user to confirm the given tips; ShowDialog returns true on OK, false on Cancel.
    /// </summary>
    public partial class ConfirmDialog : Window
    {
        public ConfirmDialog(Window owner, string tips)
        {
            InitializeComponent();
            Owner = owner;
            tbTips.Text = tips;
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
