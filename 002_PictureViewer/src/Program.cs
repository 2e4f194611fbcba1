/*
 * Starts the application. With "uninstall" as the first argument, it stops and deletes a Windows
 * service, kills processes by name, cancels the app's default file associations and exits the
 * process. Otherwise it passes the arguments to TorlavexApp.Current.Run with single-instance
 * startup and no startup window before the main window.
 */
using CommunityToolkit.Mvvm.Input;
using Torlavex.AppBase;
using Torlavex.Common;
using TorlaVex.Config;
using Torlavex.Models;
using TorlaVexZip.FileAssociation;
using PictureViewer.Function.PrintDesign.ViewModel;
using PictureViewer.Tool;
using PictureViewer.ViewModels;
using System;
using System.Diagnostics;
using System.Windows;

namespace PictureViewer;

public class Program
{
    /// <summary>
    /// 引导入口。
    /// </summary>
    [STAThread]
    public static void RunApplication(string[] args)
    {
        // The "uninstall" argument runs cleanup only. The normal single-instance startup below is
        // never reached.
        if (args is not null && args.Length > 0 && args[0] == "uninstall")
        {
            // A failed cleanup step ends the run with exit code 1 instead of starting the app.
            try
            {
                // 停止&删除服务
                using (Process process = new Process())
                {
                    // cmd /c runs both sc commands for the service with no visible window.
                    // WaitForExit blocks until they finish, so the service step ends before any
                    // process is killed or any association is cancelled.
                    process.StartInfo.FileName = "cmd.exe";
                    process.StartInfo.Arguments = "/c sc stop npzsvc_PictureViewer | sc delete npzsvc_PictureViewer";
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.Start();
                    process.WaitForExit();
                }

                // 结束注册进程
                foreach (Process item in Process.GetProcessesByName("ComRegisterPictureViewerCore"))
                {
                    // Any exception thrown by a kill, or by a later step, jumps to the catch and
                    // exits with code 1, so the remaining steps are skipped.
                    item.Kill();
                }

                // 默认应用取消
                FileExtensionsHelper.CancelDefaultApp("PictureViewer", FileExtensionsHelper.ExtDefaultApp_All);

                // 结束进程
                foreach (Process item in Process.GetProcessesByName("PictureViewer"))
                {
                    // If the current process is itself named PictureViewer, it is killed in this
                    // loop and Environment.Exit below is never reached.
                    item.Kill();
                }
                foreach (Process item in Process.GetProcessesByName("PhotoImageViewer"))
                {
                    item.Kill();
                }
                // Exit code 0 is returned only after every cleanup step above has run without
                // throwing.
                Environment.Exit(0);
            }
            catch (Exception)
            {
                Environment.Exit(1);
            }
        }

        // Reached only when args is null or empty, or when its first element is not "uninstall".
        var appBootstrapOptions = new AppBootstrapOptions()
        {
            Args = args,
            IsSingleInstance = true,
            ShowStartupWindowBeforeMainWindow = false,
        };

        TorlavexApp.Current.Run(appBootstrapOptions);

    }
}
