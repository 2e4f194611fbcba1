/*
 * Starts either the uninstaller UI or, when launched with --set-uninstallpath, a one-shot setup
 * step that then exits. Startup parses the command-line options, loads AppInfo and looks up the
 * installed product in the registry. The setup branch installs the service, points the product's
 * uninstall entry at this executable and shuts down. Otherwise the three wizard pages and the two
 * uninstall actions are registered with the shared UninstallProgressVm. On exit, the directory
 * that holds the running executable is deleted.
 */
using CamoryUI;
using System.Linq;
using System.Windows;
using Uninstall.Configs;
using Uninstall.Utils;
using Uninstall.ViewModels;

namespace Uninstall
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The parse result is ignored, so code that reads CommandArgs.Value has to cope with
            // it being null.
            CommandArgs.TryParseFrom(e.Args);

            AppInfo.Instance.InitializeData();
            // productInfo is null when the product has no uninstall entry. In that case the setup branch
            // still installs the service but writes no registry values.
            var productInfo = RegistryHelper.GetProductInfo(AppInfo.Instance.ProductCode, AppInfo.Instance.RegistryHive, AppInfo.Instance.RegistryView);

            if (e.Args.Contains("--set-uninstallpath"))
            {
                try
                {
                    WinServiceInstallerHelper.Instance.Install();

                    if (productInfo != null)
                    {
                        var productLocation = productInfo?.InstallLocation;

                        // All entries get the same quoted command line. For example, location
                        // C:\App and exe X.exe give "\"C:\App\X.exe\" UninstallVIP".
                        var installs = new System.Collections.Generic.Dictionary<string, object>
                        {
                            { "UninstallPath", $"\"{System.IO.Path.Combine(productLocation, AppInfo.Instance.AppExeName)}\" UninstallVIP" },
                            { "UninstallString", $"\"{System.IO.Path.Combine(productLocation, AppInfo.Instance.AppExeName)}\" UninstallVIP" },
                            { "QuietUninstallString", $"\"{System.IO.Path.Combine(productLocation, AppInfo.Instance.AppExeName)}\" UninstallVIP" }
                        };

                        // ModifyPath is added only when a product code is configured.
                        if (!string.IsNullOrEmpty(AppInfo.Instance.ProductCode))
                        {
                            installs.Add("ModifyPath", $"\"{System.IO.Path.Combine(productLocation, AppInfo.Instance.AppExeName)}\" UninstallVIP");
                        }

                        // The values go under the uninstall key named by the product name and
                        // version joined with a space, not under the product code.
                        RegistryHelper.TrySetValue($"{RegistryHelper.UninstallKey}{AppInfo.Instance.ProductName} {AppInfo.Instance.ProductVersion}",
                        installs,
                        AppInfo.Instance.RegistryHive,
                        AppInfo.Instance.RegistryView);
                    }
                }
                catch
                { }

                // Any failure is swallowed so the process still shuts down. This includes a null
                // install location, which makes Path.Combine throw.
                Shutdown();

                return;
            }

            // The order given here is the wizard's page order; only the middle page is created
            // with true.
            UninstallProgressVm.Instance.RegisterPage(
                UninstallPageItem.Create<Pages.UninstallConfirmationPage>(),
                UninstallPageItem.Create<Pages.UninstallPage>(true),
                UninstallPageItem.Create<Pages.UninstallCompletedPage>());

            // The process-kill action is listed ahead of the uninstall action.
            UninstallProgressVm.Instance.RegisterUninstallActions(
                new UninstallAction(UninstallActions.ProcessKiller.Kill),
                new UninstallAction(UninstallActions.Uninstaller.Unstall));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            // This runs after the base exit handling, so deleting the executable's folder is the
            // last step.
            ExeHelper.TryDeleteCurrentExeDirectory();
        }
    }
}
