using System.Windows;

namespace PictureViewer.View
{
    /// <summary>
    /// Sign-in QR code of the login type picked in the login window (its ILoginControlVm).
    /// </summary>
    public partial class QRCodeView : Window
    {
        public QRCodeView()
        {
            InitializeComponent();
        }
    }
}
