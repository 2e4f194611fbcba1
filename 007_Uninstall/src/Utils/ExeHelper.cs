// The uninstaller runs from a copy in the temporary folder, so that the install folder it removes
// holds no running file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Uninstall.Utils
{
    public static class ExeHelper
    {
        /// <summary>
        /// Copies this program into a new temporary folder and starts the copy with
        /// <paramref name="args"/> and --app-location (the folder it was started from). True when
        /// the copy runs, and this process should end.
        /// </summary>
        public static bool TryRunCurrentExeInTempPath(string[] args)
        {
            return TryRunInTempPath(Assembly.GetEntryAssembly().Location, args);
        }

        /// <summary>
        /// False, and nothing is copied, when <paramref name="exePath"/> already runs from the
        /// temporary folder or the copy fails.
        /// </summary>
        public static bool TryRunInTempPath(string exePath, string[] args)
        {
            try
            {
                string exeDir = Path.GetDirectoryName(Path.GetFullPath(exePath));
                if (IsInTempPath(exeDir))
                {
                    return false;
                }

                var files = GetProgramFiles(exePath);
                string tempDir = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(exePath) + "_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(tempDir);
                foreach (var file in files)
                {
                    File.Copy(file, Path.Combine(tempDir, Path.GetFileName(file)), true);
                }

                var tempArgs = args.ToList();
                if (!tempArgs.Contains("--app-location") && !tempArgs.Contains("-l"))
                {
                    tempArgs.Add("--app-location");
                    tempArgs.Add(exeDir);
                }
                Process.Start(new ProcessStartInfo(Path.Combine(tempDir, Path.GetFileName(exePath)), string.Join(" ", tempArgs.Select(a => "\"" + a + "\"")))
                {
                    WorkingDirectory = tempDir,
                    UseShellExecute = false
                });
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Started from the temporary copy: removes its folder once this process has ended.
        /// </summary>
        public static bool TryDeleteCurrentExeDirectory()
        {
            try
            {
                string exeDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                if (!IsInTempPath(exeDir))
                {
                    return false;
                }
                Process.Start(new ProcessStartInfo("cmd.exe", $"/c ping 127.0.0.1 -n 3 > nul & rd /s /q \"{exeDir}\"")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                });
                return true;
            }
            catch { return false; }
        }

        private static bool IsInTempPath(string dir)
        {
            return dir.StartsWith(Path.GetTempPath(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The exe, its .config and the libraries beside it that it needs, directly or through
        /// each other.
        /// </summary>
        private static List<string> GetProgramFiles(string exePath)
        {
            string dir = Path.GetDirectoryName(exePath);
            var files = new List<string> { exePath };
            if (File.Exists(exePath + ".config"))
            {
                files.Add(exePath + ".config");
            }
            for (int i = 0; i < files.Count; i++)
            {
                if (files[i].EndsWith(".config"))
                {
                    continue;
                }
                foreach (var reference in Assembly.ReflectionOnlyLoadFrom(files[i]).GetReferencedAssemblies())
                {
                    string dll = Path.Combine(dir, reference.Name + ".dll");
                    if (File.Exists(dll) && !files.Contains(dll))
                    {
                        files.Add(dll);
                    }
                }
            }
            return files;
        }
    }
}
