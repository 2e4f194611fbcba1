// Stand-in for the maker's file association helper (TorlaVexZip.FileAssociation.FileExtensionsHelper):
// real registry work for the current user under HKCU\Software\Classes (ProgId per extension with its
// open command and icon, the extension's default ProgId and OpenWithProgids entry).
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace TorlaVexZip.FileAssociation
{
    public static class FileExtensionsHelper
    {
        /// <summary>The image (and CAD) extensions the viewer opens.</summary>
        public static readonly string[] ExtDefaultApp_All =
        {
            ".jpg", ".jpeg", ".jpe", ".jfif", ".png", ".bmp", ".gif", ".tif", ".tiff", ".ico", ".webp",
            ".heic", ".heif", ".jxl", ".avif", ".psd", ".svg", ".tga", ".dds", ".cdr", ".dwg", ".dxf",
        };

        private const string ClassesKey = @"Software\Classes";

        public static string GetProgId(string progIdPrefix, string extension)
        {
            return progIdPrefix + extension;
        }

        /// <summary>Makes exePath the default program of the extensions, shown with icoPath.</summary>
        public static void SetDefaultApp(string progIdPrefix, string exePath, string icoPath, string[] extensions)
        {
            foreach (var extension in extensions ?? new string[0])
            {
                var progId = GetProgId(progIdPrefix, extension);
                using (var progIdKey = Registry.CurrentUser.CreateSubKey($@"{ClassesKey}\{progId}"))
                {
                    progIdKey.SetValue(string.Empty, $"{extension.TrimStart('.').ToUpperInvariant()} File");
                    using (var iconKey = progIdKey.CreateSubKey("DefaultIcon"))
                    {
                        iconKey.SetValue(string.Empty, icoPath ?? string.Empty);
                    }
                    using (var commandKey = progIdKey.CreateSubKey(@"shell\open\command"))
                    {
                        commandKey.SetValue(string.Empty, $"\"{exePath}\" \"%1\"");
                    }
                }
                using (var extensionKey = Registry.CurrentUser.CreateSubKey($@"{ClassesKey}\{extension}"))
                {
                    extensionKey.SetValue(string.Empty, progId);
                    using (var openWithKey = extensionKey.CreateSubKey("OpenWithProgids"))
                    {
                        openWithKey.SetValue(progId, string.Empty);
                    }
                }
            }
            NotifyShell();
        }

        /// <summary>Removes what SetDefaultApp wrote for the extensions.</summary>
        public static void CancelDefaultApp(string progIdPrefix, string[] extensions)
        {
            foreach (var extension in extensions ?? new string[0])
            {
                var progId = GetProgId(progIdPrefix, extension);
                using (var extensionKey = Registry.CurrentUser.OpenSubKey($@"{ClassesKey}\{extension}", true))
                {
                    if (extensionKey != null)
                    {
                        if (string.Equals(extensionKey.GetValue(string.Empty) as string, progId, StringComparison.OrdinalIgnoreCase))
                        {
                            extensionKey.DeleteValue(string.Empty, false);
                        }
                        using (var openWithKey = extensionKey.OpenSubKey("OpenWithProgids", true))
                        {
                            openWithKey?.DeleteValue(progId, false);
                        }
                    }
                }
                Registry.CurrentUser.DeleteSubKeyTree($@"{ClassesKey}\{progId}", false);
            }
            NotifyShell();
        }

        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int eventId, uint flags, IntPtr item1, IntPtr item2);

        /// <summary>Tells Explorer the associations changed (Windows only).</summary>
        private static void NotifyShell()
        {
            try
            {
                const int SHCNE_ASSOCCHANGED = 0x08000000;
                SHChangeNotify(SHCNE_ASSOCCHANGED, 0, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
            }
        }
    }
}
