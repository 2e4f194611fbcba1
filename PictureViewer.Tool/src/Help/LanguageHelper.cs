using System;
using System.Linq;

namespace PictureViewer.Tool.Help
{
    /// <summary>
    /// Reads the language strings that the app merges into its resources (Languages/*.xaml).
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// The culture name the app chose at start-up, e.g. "zh-CN".
        /// </summary>
        public static string Language { get; set; }

        /// <summary>
        /// Returns the string for the key; without a running WPF app (or an unknown key) the key itself.
        /// </summary>
        public static string GetValue(string key)
        {
            // Without PresentationFramework loaded there is no WPF app to ask.
            if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework"))
            {
                return key;
            }
            return FindResource(key) ?? key;
        }

        private static string FindResource(string key)
        {
            return System.Windows.Application.Current?.TryFindResource(key) as string;
        }
    }
}
