/*
 * A dialog owned by the main window that offers to make CyteRio.exe the default app. OK sets the
 * associations for every extension in FileExtensionsHelper.ExtDefaultApp_All and writes the
 * comma-joined list to the registry, while Cancel and Close only close it. All three paths run
 * through CloseWindow, which saves a do-not-show-again flag when the checkbox is ticked.
 */
using System;
using System.Windows;
using Torlavex.AppBase;
using Microsoft.Win32;
using TorlaVex.Config;
using System.IO;
using TorlaVexZip.FileAssociation;

namespace PictureViewer.Windows;

/// <summary>
/// FileAssociationsTipOpeningDialog.xaml 的交互逻辑
/// </summary>
public partial class FileAssociationsTipOpeningDialog : Window
{
    /// <summary>
    /// Both paths are built once from the app base directory and shared by every instance of the
    /// dialog.
    /// </summary>
    static readonly string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CyteRio.exe");
    static readonly string icoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "AssociationIcon.ico");
    public FileAssociationsTipOpeningDialog()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
    }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
        // Unlike the countdown window, this writes only the association list to the registry, not
        // isAssociationOpen.
        FileExtensionsHelper.SetDefaultApp(AccountConfig.ProgIdPrefix, exePath, icoPath, FileExtensionsHelper.ExtDefaultApp_All);
        Registry.SetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "association", string.Join(",", FileExtensionsHelper.ExtDefaultApp_All));
        CloseWindow();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        CloseWindow();
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        CloseWindow();
    }

    private void CloseWindow()
    {
        // IsChecked is a bool?, so .Value throws if the checkbox is indeterminate.
        if (cbShowAgain.IsChecked.Value)
        {
            AppManager.Current.DataManager.LocalStore.Set("NotShowAgainFileAssociationsTipOpening", true);
        }
        this.Close();
    }
}
