/*
 * Follow-up prompt shown after the association dialog is dismissed. Accepting writes the same two
 * registry values as FileAssociationsTipDialog, the comma-joined extension list and the open flag,
 * and then closes. The close button only closes the window.
 */
using Microsoft.Win32;
using TorlaVex.Config;
using TorlaVexZip.FileAssociation;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PictureViewer.Windows
{
    /// <summary>
    /// FileAssociationsTipClosedDialog.xaml 的交互逻辑
    /// </summary>
    public partial class FileAssociationsTipClosedDialog : Window
    {
        public FileAssociationsTipClosedDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 设为默认打开方式 按钮
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            //设为默认打开方式，记录用户选择的注册表
            Registry.SetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "association", string.Join(",", FileExtensionsHelper.ExtDefaultApp_All));
            // As in the first dialog, the bool is stored as its string form.
            Registry.SetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "isAssociationOpen", true);
            this.Close();
        }
    }
}
