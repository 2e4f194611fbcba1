/*
 * Asks whether to make the app the default opener for its file types. Accepting writes the full
 * extension list, comma-joined, and an open flag under a per-product HKEY_CURRENT_USER key.
 * Dismissing first shows FileAssociationsTipClosedDialog modally, centered on this window. Both
 * paths end in CloseDialog.
 */
using Microsoft.Win32;
using TorlaVex.Config;
using Torlavex.AppBase;
using TorlaVexZip.FileAssociation;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.Windows
{
    /// <summary>
    /// FileAssociationsTipDialog.xaml 的交互逻辑
    /// </summary>
    public partial class FileAssociationsTipDialog : Window
    {
        public FileAssociationsTipDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            var tip = new FileAssociationsTipClosedDialog();
            tip.Owner = this;
            tip.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks, so this window stays open until the follow-up tip is dismissed.
            tip.ShowDialog();
            CloseDialog();
        }
        /// <summary>
        /// 设为默认打开方式 按钮
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            //设为默认打开方式，记录用户选择的注册表
            Registry.SetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "association", string.Join(",", FileExtensionsHelper.ExtDefaultApp_All));
            // Registry.SetValue creates the key if needed; a bool is stored as a string value.
            Registry.SetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "isAssociationOpen", true);
            CloseDialog();
        }
        private void CloseDialog()
        {
            // The reminder date is saved only when the box is ticked; otherwise any earlier stored
            // date is left as it was.
            if (this.cbShowAgain.IsChecked.Value)
            {
                AppManager.Current.DataManager.LocalStore.Set("FileAssociationsLastRemindDate", DateTime.Now);
            }
            this.Close();
        }
    }
}
