/*
 * Shows one tray icon for the app, using the entry assembly's icon and name. Clicking the icon
 * brings the main window back, and items added later form its context menu.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace PictureViewer.Helper
{
    /// <summary>
    /// 托盘图标：显示程序图标，单击后重新显示隐藏的主窗口；右键菜单由主窗口加入。
    /// </summary>
    public class TaskbarIconHelper
    {
        public static TaskbarIconHelper Instance { get; } = new TaskbarIconHelper();

        private NotifyIcon notifyIcon;

        /// <summary>
        /// Must run before AddMenuItem, which uses notifyIcon.
        /// </summary>
        public void InitializeNotifyIcon()
        {
            notifyIcon = new NotifyIcon
            {
                Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location),
                Text = Assembly.GetEntryAssembly().GetName().Name,
                Visible = true,
            };
            notifyIcon.MouseClick += (s, e) =>
            {
                var main = Application.Current.MainWindow;
                // Puts the taskbar button back before the window is shown and raised.
                main.ShowInTaskbar = true;
                main.Show();
                if (main.WindowState == WindowState.Minimized)
                {
                    main.WindowState = WindowState.Normal;
                }
                main.Activate();
            };
            // Disposing the icon at exit removes it from the tray.
            Application.Current.Exit += (s, e) => notifyIcon.Dispose();
        }

        /// <summary>
        /// 在托盘图标的右键菜单中加一项。
        /// </summary>
        public void AddMenuItem(string text, EventHandler onClick)
        {
            // The menu is created when the first item is added.
            notifyIcon.ContextMenuStrip ??= new ContextMenuStrip();
            notifyIcon.ContextMenuStrip.Items.Add(text, null, onClick);
        }
    }
}
