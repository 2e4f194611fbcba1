/*
 * Kills every running process that has the main program's name, one after another; any error for a
 * process is ignored.
 */
using System.Diagnostics;
using Uninstall.Configs;
using Uninstall.ViewModels;

namespace Uninstall.UninstallActions
{
    /// <summary>
    /// 结束主程序的进程，以便删除它的文件。
    /// </summary>
    public static class ProcessKiller
    {
        public static void Kill(UninstallContext context)
        {
            foreach (var process in Process.GetProcessesByName(AppInfo.Instance.AppNameWithoutExtension))
            {
                try
                {
                    process.Kill();
                    // Waits at most 5000 ms, then moves on whether or not the process has exited.
                    process.WaitForExit(5000);
                }
                catch { }
            }
        }
    }
}
