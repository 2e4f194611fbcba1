/*
 * Removes the installed program in order: the install folder, the desktop and start-menu
 * shortcuts, the file associations, the Run value and the uninstall registry entries. Each step
 * swallows its own errors, so a failure in one step never stops the later ones.
 */
using System.IO;
using Microsoft.Win32;
using TorlaVex.Config;
using TorlaVexZip.FileAssociation;
using Uninstall.Configs;
using Uninstall.Utils;
using Uninstall.ViewModels;

namespace Uninstall.UninstallActions
{
    /// <summary>
    /// 删除安装目录、快捷方式、文件关联、开机自启动项和产品的卸载注册表项。
    /// </summary>
    public static class Uninstaller
    {
        public static void Unstall(UninstallContext context)
        {
            try
            {
                // A blank or missing AppLocation skips this step. Otherwise the folder is deleted
                // with all its contents.
                if (!string.IsNullOrWhiteSpace(context.AppLocation) && Directory.Exists(context.AppLocation))
                {
                    Directory.Delete(context.AppLocation, true);
                }
            }
            catch { }

            ShortcutHelper.TryDeleteDesktopShortcut(AppInfo.Instance.ProductName);
            ShortcutHelper.TryDeleteStartMenuShortcut(AppInfo.Instance.ProductName, AppInfo.Instance.ProductName);

            try
            {
                FileExtensionsHelper.CancelDefaultApp(AccountConfig.ProgIdPrefix, FileExtensionsHelper.ExtDefaultApp_All);
            }
            catch { }

            // 开机自启动：查看器 SelfStartingHelper 写入的 Run 值 "CyteRio"；没有该值不算错误。
            try
            {
                // OpenSubKey gives null when the Run key is missing, and ?. then skips the delete.
                using (var runKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    runKey?.DeleteValue("CyteRio", false);
                }
            }
            catch { }

            // The installer's entry (product code) and the one setup mode writes (name and version).
            RegistryHelper.TryDeleteSubKey(RegistryHelper.UninstallKey + AppInfo.Instance.ProductCode, AppInfo.Instance.RegistryHive, AppInfo.Instance.RegistryView);
            // For example, the name Viewer with version 1.0 gives the subkey …\Uninstall\Viewer
            // 1.0.
            RegistryHelper.TryDeleteSubKey($"{RegistryHelper.UninstallKey}{AppInfo.Instance.ProductName} {AppInfo.Instance.ProductVersion}", AppInfo.Instance.RegistryHive, AppInfo.Instance.RegistryView);
        }
    }
}
