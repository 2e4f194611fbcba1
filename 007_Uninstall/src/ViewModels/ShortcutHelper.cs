/*
 * Removes an application's .lnk shortcuts from the desktop and Start menu folders, for both the
 * current user and all users. Both methods append .lnk when it is missing and delete through
 * FileHelper.TryDeleteFile. They return false only when an exception escapes, for example on a
 * null name.
 */
using System;
using System.IO;
using System.Linq;
using Uninstall.Utils;

namespace Uninstall.ViewModels
{
    public static class ShortcutHelper
    {
        public static bool TryDeleteDesktopShortcut(string shortcutName)
        {
            try
            {
                // The check ignores case, so "App.LNK" stays as it is while "App" becomes
                // "App.lnk".
                if (!shortcutName.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                {
                    shortcutName += ".lnk";
                }

                // Desktop and DesktopDirectory can resolve to the same folder, so the same path
                // may be tried twice.
                foreach (var desktopPath in new string[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory)
                })
                {
                    FileHelper.TryDeleteFile(Path.Combine(desktopPath, shortcutName));
                }

                return true;
            }
            catch { return false; }
        }
        /// <param name="folder"> 文件夹，若不串，则直接删除开始目录下的快捷方式。</param>
        public static bool TryDeleteStartMenuShortcut(string folder, string shortcutName)
        {
            try
            {
                if (!shortcutName.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                {
                    shortcutName += ".lnk";
                }

                string[] paths = new string[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.StartMenu),
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu)
                };

                // A blank folder targets Programs itself; otherwise folder "Tools" gives
                // StartMenu\Programs\Tools\App.lnk in both the user and common menus.
                if (string.IsNullOrWhiteSpace(folder))
                {
                    paths = paths.Select(p => Path.Combine(p, "Programs")).ToArray();
                }
                else
                {
                    paths = paths.Select(p => Path.Combine(p, "Programs", folder)).ToArray();
                }

                foreach (var menuPath in paths)
                {
                    FileHelper.TryDeleteFile(Path.Combine(menuPath, shortcutName));
                }

                return true;
            }
            catch { return false; }
        }
    }
}
