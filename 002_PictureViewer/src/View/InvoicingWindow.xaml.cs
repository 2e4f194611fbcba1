/*
 * A child window that shows its XAML layout, is owned by the application's main window, and closes
 * when its close button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// InvoicingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InvoicingWindow : Window
    {
        #region Public Constructors
        /// <summary>
        /// 初始化InvoicingWindow的新实例
        /// </summary>
        public InvoicingWindow()
        {
            InitializeComponent();
            // Owning the window keeps it above the main window and closes or minimizes it along
            // with that window; setting it here happens before any Show call.
            this.Owner = Application.Current.MainWindow;
        }

        #endregion Public Constructors

        #region Private Methods

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion Private Methods
    }
}
