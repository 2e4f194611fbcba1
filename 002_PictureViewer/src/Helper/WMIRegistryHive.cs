namespace PictureViewer.Helper
{
    /// <summary>
    /// The registry hives as StdRegProv numbers them (hDefKey).
    /// </summary>
    public enum WMIRegistryHive : uint
    {
        HKEY_CLASSES_ROOT = 0x80000000,
        HKEY_CURRENT_USER = 0x80000001,
        HKEY_LOCAL_MACHINE = 0x80000002,
        HKEY_USERS = 0x80000003,
        HKEY_CURRENT_CONFIG = 0x80000005
    }
}
