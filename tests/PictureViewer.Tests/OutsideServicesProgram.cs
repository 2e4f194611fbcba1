using System;
using System.Diagnostics;
using System.IO;

namespace PictureViewer.Tests
{
    /// <summary>
    /// The outside-services stand-in started as a child process (`dotnet OutsideServices.dll`); its first
    /// line, the URL, points the program's tools (this process: OUTSIDE_SERVICES_URL) at it. Dispose ends it.
    /// </summary>
    public sealed class OutsideServicesProgram : IDisposable
    {
        private static readonly string Dll = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(OutsideServicesProgram).Assembly.Location),
            "../../../../../stubs/OutsideServices/bin/Debug/net10.0/OutsideServices.dll"));

        private readonly Process _process;

        public OutsideServicesProgram()
        {
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Dll}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            Environment.SetEnvironmentVariable("OUTSIDE_SERVICES_URL", _process.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
        }
    }
}
