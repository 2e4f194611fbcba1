// Stand-in for the maker's CamoryUI library (CamoryUI.CUI) that the uninstaller (007) calls:
// language strings come from the running WPF application's resources, warnings from a MessageBox.
using System.Runtime.CompilerServices;
using System.Windows;

namespace CamoryUI
{
    public static class CUI
    {
        /// <summary>
        /// The string resource named <paramref name="key"/>, or null when there is none (or no WPF,
        /// as under Mono).
        /// </summary>
        public static string GetLang(string key)
        {
            try
            {
                return FindLang(key);
            }
            catch
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string FindLang(string key)
        {
            return Application.Current?.TryFindResource(key) as string;
        }

        public static void ShowWarningMessageBox(string message)
        {
            MessageBox.Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
