/*
 * Starts a file through the shell and can wait for it to end.
 */
using System.Diagnostics;

namespace Uninstall.Utils
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Starts <paramref name="fileName"/>; false when it could not be started.
        /// </summary>
        public static bool TryRun(string fileName, string arguments, bool waitForExit)
        {
            try
            {
                // Through the shell, fileName can also be a document, which its associated program
                // opens. Start can return null; the wait is then skipped and true is still
                // returned.
                using (var process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = true }))
                {
                    if (waitForExit)
                    {
                        // Waits with no time limit.
                        process?.WaitForExit();
                    }
                }
                return true;
            }
            catch { return false; }
        }
    }
}
