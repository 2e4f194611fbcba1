/*
 * Short-lived notice window that holds a success flag and a message as dependency properties, so
 * its XAML can bind to both. It closes itself when a storyboard's Completed event fires, so the
 * animation decides how long it stays.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PictureViewer.Windows
{
    /// <summary>
    /// InfoTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InfoTipWindow : Window
    {
        public InfoTipWindow()
        {
            InitializeComponent();
        }
        public InfoTipWindow(bool success, string message)
        {
            InitializeComponent();
            // With the main window as owner, the tip stays above it and is minimized along with
            // it.
            Owner = System.Windows.Application.Current.MainWindow;
            this.IsSuccess = success;

            this.Message = message;
        }

        public bool IsSuccess
        {
            get { return (bool)GetValue(IsSuccessProperty); }
            set { SetValue(IsSuccessProperty, value); }
        }
        /// <summary>
        /// The PropertyMetadata is empty, so the default is false and no change callback is set.
        /// </summary>
        public static readonly DependencyProperty IsSuccessProperty =
            DependencyProperty.Register("IsSuccess", typeof(bool), typeof(InfoTipWindow), new PropertyMetadata());

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        /// <summary>
        /// The default is null until the constructor assigns the message.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(InfoTipWindow), new PropertyMetadata());

        private void CloseStoryboard_Completed(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
