// Stand-in for the maker's Windows service installer (NPService) that the uninstaller (007) calls:
// it installs and removes nothing; each call reports success as the real one would.
using System.Threading.Tasks;

namespace NPService
{
    /// <summary>
    /// What the service is tagged with: the app name, package, channel and campaign ids.
    /// </summary>
    public class NPServiceInstallerArgs
    {
        public string SourceName { get; set; }
        public string SourcePackage { get; set; }
        public string SourcePlatform { get; set; }
        public string Sem_PlanId { get; set; }
        public string Sem_CreativeId { get; set; }
        public string Sem_Kid { get; set; }
        public string Sem_GroupId { get; set; }
        public string Sem_ClickId { get; set; }
    }

    public static class NPServiceInstaller
    {
        public static Task<bool> InstallAsync(NPServiceInstallerArgs args)
        {
            return Task.FromResult(true);
        }

        public static bool Uninstall()
        {
            return true;
        }
    }
}
