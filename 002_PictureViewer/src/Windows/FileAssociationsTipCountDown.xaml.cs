/*
 * Shows a window in the bottom-right corner whose OK button counts down ten seconds and then
 * applies the file associations on its own. Loaded positions the window and starts a one-second
 * DispatcherTimer. Each tick lowers _countdown, and at zero it registers CyteRio.exe as the
 * default app for every extension in FileExtensionsHelper.ExtDefaultApp_All and records this in
 * the registry. OK does the same at once, while Close only closes. Every path ends in CloseDialog,
 * which stops the timer.
 */
using TorlaVex.Config;
using System;
using System.Windows;
using System.Windows.Threading;
using Torlavex.AppBase;
using TorlaVexZip.FileAssociation;
using System.IO;
using Microsoft.Win32;

namespace PictureViewer.Windows;

/// <summary>
/// FileAssociationsTipCountDown.xaml 的交互逻辑
/// </summary>
public partial class FileAssociationsTipCountDown : Window
{
    private DispatcherTimer _timer;
    /// <summary>
    /// Seconds left on the countdown. The button shows 10 when the window loads, then 9 down to 1,
    /// and the confirm runs on the tenth tick, when the value reaches 0.
    /// </summary>
    private int _countdown = 10;
    public FileAssociationsTipCountDown()
    {
        InitializeComponent();
        Loaded += FileAssociationsTipCountDownLoaded;
    }
    private void FileAssociationsTipCountDownLoaded(object sender, RoutedEventArgs e)
    {
        double screenWidth = SystemParameters.WorkArea.Width;
        double screenHeight = SystemParameters.WorkArea.Height;

        // Uses the work-area size with the window's declared Width and Height to anchor its
        // bottom-right corner above the taskbar.
        this.Left = screenWidth - this.Width;
        this.Top = screenHeight - this.Height;

        ButtonOk.Content = $"确定({_countdown})";

        // 初始化倒计时计时器
        _timer = new DispatcherTimer();
        _timer.Interval = TimeSpan.FromSeconds(1);
        _timer.Tick += Timer_Tick;
        _timer.Start();
    }
    private void Timer_Tick(object sender, EventArgs e)
    {
        _countdown--;
        if (_countdown > 0)
        {
            ButtonOk.Content = $"确定({_countdown})";
        }
        else
        {
            _timer.Stop(); // 停止计时器
            ButtonOk.Content = "确定";
            // The same sequence as clicking OK: confirm, then close.
            ExecuteConfirm();
            CloseDialog();
        }
    }
    private void ExecuteConfirm()
    {
        string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CyteRio.exe");
        string icoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "AssociationIcon.ico");
        // 图片查看器
        FileExtensionsHelper.SetDefaultApp(AccountConfig.ProgIdPrefix, exePath, icoPath, FileExtensionsHelper.ExtDefaultApp_All);
        // Stores the extensions as one comma-joined string under the ProgIdPrefix key in HKCU. The
        // next line also sets isAssociationOpen there.
        Registry.SetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "association", string.Join(",", FileExtensionsHelper.ExtDefaultApp_All));
        Registry.SetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "isAssociationOpen", true);
    }
    private void OK_Click(object sender, RoutedEventArgs e)
    {
        ExecuteConfirm();
        CloseDialog();
    }
    private void Close_Click(object sender, RoutedEventArgs e)
    {
        CloseDialog();
    }
    private void CloseDialog()
    {
        // Closing or confirming early stops the countdown, so it never confirms again.
        _timer?.Stop();
        // IsChecked is a bool?, so .Value throws if the checkbox is indeterminate. When it is
        // ticked, the current time is saved as FileAssociationsLastRemindDate.
        if (cbShowAgain.IsChecked.Value)
        {
            AppManager.Current.DataManager.LocalStore.Set("FileAssociationsLastRemindDate", DateTime.Now);
        }
        this.Close();
    }
}
