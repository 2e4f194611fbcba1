/*
 * Sets the name the Windows shell shows for this executable. It writes a FriendlyAppName value for
 * the entry assembly's path into the MuiCache key under Local Settings in HKEY_CLASSES_ROOT. The
 * title comes from the localized "Title" string, with a fixed fallback. The value is written only
 * when it is missing or differs from the title.
 */
using System.Reflection;
using Microsoft.Win32;
using PictureViewer.Tool.Help;

namespace PictureViewer.Helper
{
    internal class InitHelper
    {
        public static void RenameFriendlyName()
        {
            string title = LanguageHelper.GetValue("Title");
            // Falls back when the lookup gives nothing or returns a key name instead of text.
            if (string.IsNullOrEmpty(title) || title.Equals("Fenvitor360Title") || title.Equals("Title"))
            {
                title = "PictureViewer";
            }
            // The value name is the full exe path plus ".FriendlyAppName"; with no entry assembly,
            // ?. leaves only the suffix.
            string valueName = Assembly.GetEntryAssembly()?.Location + ".FriendlyAppName";
            // CreateSubKey opens the key, or creates it if it does not exist.
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey("Local Settings\\Software\\Microsoft\\Windows\\Shell\\MuiCache"))
            {
                if (key != null)
                {
                    object current = key.GetValue(valueName);
                    if (current != null)
                    {
                        if (!current.ToString().Equals(title))
                        {
                            key.SetValue(valueName, title, RegistryValueKind.String);
                            return;
                        }
                    }
                    else
                    {
                        key.SetValue(valueName, title, RegistryValueKind.String);
                    }
                }
            }
        }
    }
}
