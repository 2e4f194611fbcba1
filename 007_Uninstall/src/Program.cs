/*
 * The entry point may first hand off to a copy of the executable in a temp path; otherwise it runs
 * the WPF App inside a single-instance wrapper and cleans up if the App never started.
 */
using System;
using System.Windows;
using Uninstall.Utils;

namespace Uninstall
{
    internal class Program
    {
        private static App _app;

        [STAThread]
        static void Main(string[] args)
        {
            // When the temp-path launch succeeds, this process ends at once.
            if (ExeHelper.TryRunCurrentExeInTempPath(args))
            {
                return;
            }

            SingleInstanceAppWrapper app = new SingleInstanceAppWrapper();
            app.Startup += SingleInstanceApp_Startup;
            app.Run(args);

            // _app is set only by the Startup handler, so null means the App never ran (for
            // example, in a second instance), and OnExit's cleanup is done here instead.
            if (_app == null)
            {
                ExeHelper.TryDeleteCurrentExeDirectory();
            }
        }

        private static void SingleInstanceApp_Startup(object sender, Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            _app = new App();
            _app.InitializeComponent();
            _app.Run();
            // Cancelling stops the wrapper from starting its own Windows Forms message loop after
            // the WPF app returns.
            e.Cancel = true;
        }
    }
}
