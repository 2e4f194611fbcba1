/*
 * Tests the uninstaller against a product the tests create under the current-user hive. The
 * constructor points the AppInfo singleton at that product. InstallProduct lays down a folder and
 * an Uninstall entry whose InstallLocation points to it. Dispose deletes both possible Uninstall
 * entries, the one keyed by product code and the one keyed by name and version, along with the
 * folder, so a failed test leaves nothing behind. The full uninstall test also writes the Run
 * value, which is why the class shares the "RunValue" collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using Uninstall;
using Uninstall.Configs;
using Uninstall.Utils;
using Uninstall.ViewModels;
using Xunit;

namespace PictureViewer.Tests
{
    /// <summary>
    /// The uninstaller (007) on a product the test installs: its Uninstall registry entry (under the
    /// current user, which Mono emulates), its folder, its desktop shortcut and the viewer's Run value.
    /// </summary>
    [Collection("RunValue")]
    public class UninstallTests : IDisposable
    {
        private const string ProductCode = "{7E1C0A52-PV-UNINSTALL-TEST}";
        /// <summary>
        /// Each instance gets its own install folder under a common parent.
        /// </summary>
        private readonly string _installDir = Path.Combine(Path.GetTempPath(), "PictureViewerUninstallTest", Guid.NewGuid().ToString("N"));

        public UninstallTests()
        {
            // These values are set again for every test, so each test starts from the test product
            // whatever an earlier test left in the singleton.
            AppInfo.Instance.ProductCode = ProductCode;
            AppInfo.Instance.ProductName = "PictureViewerUninstallTest";
            AppInfo.Instance.ProductVersion = "9.9.9";
            AppInfo.Instance.RegistryHive = RegistryHive.CurrentUser;
            AppInfo.Instance.RegistryView = RegistryView.Default;
        }

        public void Dispose()
        {
            RegistryHelper.TryDeleteSubKey(RegistryHelper.UninstallKey + ProductCode, RegistryHive.CurrentUser, RegistryView.Default);
            RegistryHelper.TryDeleteSubKey($"{RegistryHelper.UninstallKey}PictureViewerUninstallTest 9.9.9", RegistryHive.CurrentUser, RegistryView.Default);
            if (Directory.Exists(_installDir))
            {
                Directory.Delete(_installDir, true);
            }
        }

        private void InstallProduct()
        {
            Directory.CreateDirectory(Path.Combine(_installDir, "Languages"));
            File.WriteAllText(Path.Combine(_installDir, "CyteRio.exe"), "exe");
            File.WriteAllText(Path.Combine(_installDir, "Languages", "en-US.xaml"), "xaml");
            // The entry holds no QuietUninstallString, which the first test expects to read back
            // as null.
            RegistryHelper.TrySetValue(RegistryHelper.UninstallKey + ProductCode, new Dictionary<string, object>
            {
                { "DisplayName", "看图王" },
                { "DisplayVersion", "9.9.9" },
                { "InstallLocation", _installDir },
                { "Publisher", "TorlaVex" },
            }, RegistryHive.CurrentUser, RegistryView.Default);
        }

        [Fact]
        public void ProductInfoIsReadFromItsUninstallEntry()
        {
            InstallProduct();

            var info = RegistryHelper.GetProductInfo(ProductCode, RegistryHive.CurrentUser, RegistryView.Default);

            Assert.Equal("看图王", info.DisplayName);
            Assert.Equal("9.9.9", info.DisplayVersion);
            Assert.Equal(_installDir, info.InstallLocation);
            Assert.Null(info.QuietUninstallString);
        }

        [Fact]
        public void ProductWithoutUninstallEntryHasNoInfo()
        {
            // Without InstallProduct there is no entry, and GetProductInfo returns null rather
            // than an empty object.
            Assert.Null(RegistryHelper.GetProductInfo(ProductCode, RegistryHive.CurrentUser, RegistryView.Default));
        }

        [Fact]
        public void AppLocationIsReadFromTheCommandLine()
        {
            // The path after --app-location becomes CommandArgs.Value.AppLocation, and GetArgs
            // returns the same two arguments.
            Assert.True(CommandArgs.TryParseFrom(new[] { "--app-location", _installDir }));

            Assert.Equal(_installDir, CommandArgs.Value.AppLocation);
            Assert.Equal(new[] { "--app-location", _installDir }, CommandArgs.GetArgs());
        }

        [Fact]
        public void SetupModeArgumentIsNoCommandArgs()
        {
            // --set-uninstallpath is not a parsed argument. The parse fails, Value is null and
            // GetArgs is empty.
            Assert.False(CommandArgs.TryParseFrom(new[] { "--set-uninstallpath" }));

            Assert.Null(CommandArgs.Value);
            Assert.Empty(CommandArgs.GetArgs());
        }

        [Fact]
        public void CopyInTempPathRunsInPlace()
        {
            string exe = Path.Combine(Path.GetTempPath(), "Uninstall_copy", "Uninstall.exe");

            // For an exe already inside the temp path, TryRunInTempPath returns false, so the
            // caller goes on from where it is.
            Assert.False(ExeHelper.TryRunInTempPath(exe, new string[0]));
        }

        [Fact]
        public void ClaimedCountIsKeptInTheTempConfig()
        {
            // Setting the property writes the config file at once, with no explicit save. Delete
            // then removes the file.
            TempConfig.Instance.ClaimedCount = 86750;

            Assert.Contains("ClaimedCount=86750", File.ReadAllLines(TempConfig.Instance.ConfigFileName));
            TempConfig.Instance.Delete();
        }

        [Fact]
        public async Task UninstallRemovesTheProductsFilesShortcutAndEntries()
        {
            InstallProduct();
            // This second entry is keyed by name and version, and the uninstall must remove it as
            // well.
            RegistryHelper.TrySetValue($"{RegistryHelper.UninstallKey}PictureViewerUninstallTest 9.9.9",
                new Dictionary<string, object> { { "UninstallString", "\"CyteRio.exe\" UninstallVIP" } }, RegistryHive.CurrentUser, RegistryView.Default);
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // The desktop folder may not exist on the host, so it is created before the shortcut
            // is placed there.
            Directory.CreateDirectory(desktop);
            string shortcut = Path.Combine(desktop, "PictureViewerUninstallTest.lnk");
            File.WriteAllText(shortcut, "lnk");
            // The Run value is written here so the uninstall can be checked for removing it.
            Assert.True(PictureViewer.Helper.SelfStartingHelper.SelfRunning(true));
            CommandArgs.TryParseFrom(new string[0]);

            var vm = UninstallProgressVm.Instance;
            // The actions are given as a process kill followed by the uninstall itself.
            vm.RegisterUninstallActions(
                new UninstallAction(Uninstall.UninstallActions.ProcessKiller.Kill),
                new UninstallAction(Uninstall.UninstallActions.Uninstaller.Unstall));
            // After the await, the state is Uninstalled and progress is 100. The folder, the
            // shortcut, both entries and the Run value are all gone.
            await vm.Uninstall();

            Assert.Equal(UninstallState.Uninstalled, vm.State);
            Assert.Equal(100, vm.Progress);
            Assert.False(Directory.Exists(_installDir));
            Assert.False(File.Exists(shortcut));
            Assert.Null(RegistryHelper.GetProductInfo(ProductCode, RegistryHive.CurrentUser, RegistryView.Default));
            Assert.Null(RegistryHelper.GetProductInfo("PictureViewerUninstallTest 9.9.9", RegistryHive.CurrentUser, RegistryView.Default));
            using (var runKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
            {
                Assert.Null(runKey?.GetValue("CyteRio"));
            }
        }
    }
}
