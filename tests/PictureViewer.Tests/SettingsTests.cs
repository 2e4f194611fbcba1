/*
 * Tests the start-with-Windows helper against the current user's Run key. SelfRunning(true) writes
 * the quoted path of the entry assembly followed by BootAutoRun, SelfRunning(false) removes the
 * value, and IsExistByReg reports whether the stored value is this program's. The "RunValue"
 * collection is shared with the uninstall tests, so tests that write the same value never run at
 * the same time.
 */
using System.Reflection;
using Microsoft.Win32;
using PictureViewer.Helper;
using Xunit;

namespace PictureViewer.Tests
{
    /// <summary>
    /// Start with Windows (the settings' Apply and the start-up check call SelfStartingHelper): the
    /// current user's Run value, which Mono emulates.
    /// </summary>
    [Collection("RunValue")]
    public class SettingsTests
    {
        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

        private static object RunValue()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
            {
                // The ?. operator gives null when the Run key itself is missing, which the "off"
                // assertions treat the same as a missing value.
                return key?.GetValue("CyteRio");
            }
        }

        [Fact]
        public void StartWithWindowsOnWritesTheRunValueAndOffRemovesIt()
        {
            Assert.True(SelfStartingHelper.SelfRunning(true));
            Assert.Equal("\"" + Assembly.GetEntryAssembly().Location + "\" BootAutoRun", RunValue());
            Assert.True(SelfStartingHelper.IsExistByReg());

            Assert.True(SelfStartingHelper.SelfRunning(false));
            Assert.Null(RunValue());
            Assert.False(SelfStartingHelper.IsExistByReg());
        }

        [Fact]
        public void RunValueOfAnotherInstallIsNotOursUntilRewritten()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.SetValue("CyteRio", "C:\\Old\\CyteRio.exe BootAutoRun");
            }
            try
            {
                // A value naming another path does not count until SelfRunning(true) rewrites it
                // with this program's path. The finally block removes the value again for the
                // other tests in the collection.
                Assert.False(SelfStartingHelper.IsExistByReg());
                Assert.True(SelfStartingHelper.SelfRunning(true));
                Assert.True(SelfStartingHelper.IsExistByReg());
            }
            finally
            {
                SelfStartingHelper.SelfRunning(false);
            }
        }
    }
}
