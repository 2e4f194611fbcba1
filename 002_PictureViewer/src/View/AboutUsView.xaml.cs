/*
 * Shows an about window whose bindings read from a new ProductService and which is owned by the
 * application's main window. Each of its buttons opens a link built from that button's Tag and
 * Content.
 */
using Torlavex.AppBase;
using PictureViewer.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.View
{
    /// <summary>
    /// AboutUsView.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUsView : Window
    {
        private static AboutUsView _instance;

        /// <summary>
        /// A new Lazy is built on every access, but its factory returns the cached _instance once
        /// it is set, so all callers share one window.
        /// </summary>
        internal static Lazy<AboutUsView> Instance 
            => new Lazy<AboutUsView>(() => _instance ?? (_instance = new AboutUsView()));

        public AboutUsView()
        {
            InitializeComponent();
            this.DataContext = new ProductService();
            this.Owner = Application.Current.MainWindow;
            AppManager.Current.Account.LoginStateChanged += Account_LoginStateChanged;
        }

        private void Account_LoginStateChanged(object sender, EventArgs e)
        {
         
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // Tag and Content are joined as strings, so Tag supplies the prefix and Content the
            // rest; a null part contributes an empty string.
            new LinkService().Link($"{button.Tag}{button.Content}");
        }
    }
}
