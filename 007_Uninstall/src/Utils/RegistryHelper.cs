// The product's entry is SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\<key>.
using System.Collections.Generic;
using Microsoft.Win32;
using Uninstall.Configs;
using Uninstall.Models;

namespace Uninstall.Utils
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Ends in a backslash, so appending a product code or name gives the full subkey path.
        /// </summary>
        public const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        /// <summary>
        /// The 64-bit view when the product's entry is there, else the 32-bit one (WOW6432Node).
        /// </summary>
        public static RegistryView GetRegistryView(string productCode)
        {
            try
            {
                // Only the 64-bit view is probed, and the hive comes from AppInfo, not from a
                // parameter.
                using (var baseKey = RegistryKey.OpenBaseKey(AppInfo.Instance.RegistryHive, RegistryView.Registry64))
                using (var key = baseKey.OpenSubKey(UninstallKey + productCode))
                {
                    // A missing entry, like any error caught below, means the 32-bit view, so the
                    // result is always one of these two views.
                    return key != null ? RegistryView.Registry64 : RegistryView.Registry32;
                }
            }
            catch { return RegistryView.Registry32; }
        }

        /// <summary>
        /// 读取产品的卸载信息；产品未安装时为 null。
        /// </summary>
        public static ProductInfo GetProductInfo(string productCode, RegistryHive hive, RegistryView view)
        {
            try
            {
                // A missing product and any other error both give null, so callers cannot tell the
                // two apart.
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var key = baseKey.OpenSubKey(UninstallKey + productCode))
                {
                    if (key == null)
                    {
                        return null;
                    }
                    // Values absent from the key stay null. Non-string values are turned into
                    // text, so a DWORD becomes its decimal digits.
                    return new ProductInfo
                    {
                        Comments = key.GetValue(nameof(ProductInfo.Comments))?.ToString(),
                        DisplayName = key.GetValue(nameof(ProductInfo.DisplayName))?.ToString(),
                        DisplayVersion = key.GetValue(nameof(ProductInfo.DisplayVersion))?.ToString(),
                        InstallDate = key.GetValue(nameof(ProductInfo.InstallDate))?.ToString(),
                        InstallLocation = key.GetValue(nameof(ProductInfo.InstallLocation))?.ToString(),
                        Publisher = key.GetValue(nameof(ProductInfo.Publisher))?.ToString(),
                        QuietUninstallString = key.GetValue(nameof(ProductInfo.QuietUninstallString))?.ToString(),
                    };
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// Creates <paramref name="subKey"/> when missing and writes every value; false on any error.
        /// </summary>
        public static bool TrySetValue(string subKey, Dictionary<string, object> values, RegistryHive hive, RegistryView view)
        {
            try
            {
                // CreateSubKey opens an existing key for writing, or creates it together with any
                // missing parents.
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var key = baseKey.CreateSubKey(subKey))
                {
                    // An empty dictionary only creates the key. If one SetValue throws, the values
                    // written before it stay and false is returned.
                    foreach (var value in values)
                    {
                        // The registry value kind follows the .NET type: for example, an int is
                        // stored as a DWORD and a string as a string value.
                        key.SetValue(value.Key, value.Value);
                    }
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Deletes <paramref name="subKey"/> with everything under it; a missing key is no error.
        /// </summary>
        public static bool TryDeleteSubKey(string subKey, RegistryHive hive, RegistryView view)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                {
                    // The false argument lets a missing key pass without an exception. The whole
                    // subtree is removed, so true means the key is gone afterwards.
                    baseKey.DeleteSubKeyTree(subKey, false);
                }
                return true;
            }
            catch { return false; }
        }
    }
}
