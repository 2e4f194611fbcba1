// Stand-in for the maker's dev logger (Torlavex.Common.TorlavexDev.Logger): lines are appended to
// dev.log in the app's data folder.
using System;
using System.IO;
using Torlavex.AppBase;

namespace Torlavex.Common
{
    public static class TorlavexDev
    {
        public static class Logger
        {
            private static readonly object _lock = new object();

            /// <summary>Set by AppManager.EnabledDevLogs; errors and fatal lines are always written.</summary>
            public static bool Enabled { get; set; }

            public static string LogFile => Path.Combine(AppManager.Current.DataDir, "dev.log");

            public static void Info(string message, string source = null)
            {
                if (Enabled)
                {
                    Write("INFO", message, source);
                }
            }

            public static void Error(string message, string source = null)
            {
                Write("ERROR", message, source);
            }

            public static void Error(Exception exception, string source = null)
            {
                Write("ERROR", exception?.ToString(), source);
            }

            public static void Fatal(string message, string source = null)
            {
                Write("FATAL", message, source);
            }

            private static void Write(string level, string message, string source)
            {
                try
                {
                    lock (_lock)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                        File.AppendAllText(LogFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {(source == null ? "" : source + ": ")}{message}{Environment.NewLine}");
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
