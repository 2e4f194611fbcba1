/*
 * Code-behind that only loads the window's XAML; behaviour lives in the markup and data context.
 */
using System.Windows;

namespace PictureViewer.View.VipPay
{
    /// <summary>
    /// Exit offer (CloseAppRetentionViewModel).
    /// </summary>
    public partial class CloseAppRetentionWindow : Window
    {
        public CloseAppRetentionWindow()
        {
            InitializeComponent();
        }
    }
}
