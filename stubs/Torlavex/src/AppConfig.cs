// Stand-in for the maker's app configuration and A/B test services (Torlavex.AppBase.AppInfo,
// AppConfig, ABTestConfig, ABTest). A/B roles are read from abtest_roles.json in the app's
// data folder ({"TestName": "role"}); with no file every test has no role. No URL is downloaded.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Torlavex.Models.App;

namespace Torlavex.AppBase
{
    public class AppInfo
    {
        public string AppName { get; set; }
        public string AppIcon { get; set; }
        public string Version { get; set; }
        public string Package { get; set; }
        public PublishPlatform Platform { get; set; }
        public string TorlavexApiKey { get; set; }
    }

    public class ABTestConfig
    {
        public string DownloadUrl { get; set; }
    }

    public class AppConfig
    {
        public AppInfo AppInfo { get; set; }
        public ABTestConfig ABTestConfig { get; set; }
        public string SemInstallerNameFile { get; set; }
        public string SemApiConfigUrl { get; set; }
    }

    public class ABTest
    {
        private Dictionary<string, string> _roles;

        public static ABTest Instance { get; } = new ABTest(AppManager.Current.DataDir);

        public ABTest(string dataDir)
        {
            RolesFile = Path.Combine(dataDir, "abtest_roles.json");
        }

        public string RolesFile { get; }

        /// <summary>The configured download URL is not called: the roles come from the local file.</summary>
        public System.Threading.Tasks.Task LoadRolesAsync(ABTestConfig config)
        {
            Load();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>(Re)reads the local roles file.</summary>
        public void Load()
        {
            var roles = new Dictionary<string, string>();
            try
            {
                if (File.Exists(RolesFile))
                {
                    roles = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(RolesFile)) ?? roles;
                }
            }
            catch (Exception)
            {
            }
            _roles = roles;
        }

        /// <summary>The role of the test, or null when there is none.</summary>
        public string GetRole(string testName)
        {
            if (_roles == null)
            {
                Load();
            }
            return testName != null && _roles.TryGetValue(testName, out var role) ? role : null;
        }

        public bool IsRole(string testName, string role)
        {
            return string.Equals(GetRole(testName), role, StringComparison.OrdinalIgnoreCase);
        }
    }
}
