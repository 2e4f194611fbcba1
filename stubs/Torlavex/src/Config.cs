// Stand-in for the maker's build-time account configuration (TorlaVex.Config.AccountConfig): plain
// values, no real keys.
using Torlavex.Models.App;

namespace TorlaVex.Config
{
    public static class AccountConfig
    {
        public static string PackageName { get; set; } = "PictureViewer";
        public static PublishPlatform PackageChannel { get; set; } = default(PublishPlatform);
        public static string AppName { get; set; } = "PictureViewer";
        public static string AuthKey { get; set; } = "";
        public static string ProgIdPrefix { get; set; } = "PictureViewer";
        public static long LenovoAppId { get; set; }
        public static long LenovoMchId { get; set; }
        public static string LenovoPrivateKey { get; set; } = "";
    }

    /// <summary>Named package channels.</summary>
    public static class PackageChannelEnum
    {
        /// <summary>The Microsoft Store version.</summary>
        public const PublishPlatform AppStoreVersion = PublishPlatform.MsStore;
    }
}
