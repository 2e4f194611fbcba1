/*
 * Holds the identity of the installed application that the uninstaller works on: its display name,
 * product code, version, publisher and file names, and the registry hive and view that hold its
 * uninstall entry. The property initializers fill these with localized text from
 * CamoryUI.CUI.GetLang. The publisher text depends on whether the package channel is BZ.
 * InitializeData then replaces the name and product code according to the package channel, and
 * after that asks RegistryHelper for the registry view that belongs to that code, so its three
 * calls must stay in this order. The helper methods write through the shared Instance, not through
 * this object.
 */
using Microsoft.Win32;
using TorlaVex.Config;
using System.IO;
using System.Reflection;
using Uninstall.Utils;
using Uninstall.ViewModels;

namespace Uninstall.Configs
{
    /// <summary>
    /// 应用程序信息
    /// </summary>
    public class AppInfo
    {
        /// <summary>
        /// 实例
        /// </summary>
        public static AppInfo Instance => SingleInstanceBuilder<AppInfo>.Get();

        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProductCode { get; set; } = CamoryUI.CUI.GetLang("L_App_ProductCode");

        /// <summary>
        /// 应用显示的名称
        /// </summary>
        public string ProductName { get; set; } = CamoryUI.CUI.GetLang("L_App_ProductName");
        /// <summary>
        /// 应用版本
        /// </summary>
        public string ProductVersion { get; set; } = CamoryUI.CUI.GetLang("L_App_ProductVersion");

        /// <summary>
        /// 发布者
        /// </summary>
        public string Publisher { get; set; } = TorlaVex.Config.AccountConfig.PackageChannel == Torlavex.Models.App.PublishPlatform.BZ ? CamoryUI.CUI.GetLang("L_App_Publisher_YSG") : CamoryUI.CUI.GetLang("L_App_Publisher");

        /// <summary>
        ///  应用程序名称不包含扩展名
        /// </summary>
        public string AppNameWithoutExtension { get; set; } = "CyteRio";

        /// <summary>
        /// 应用程序名称包含扩展名
        /// </summary>
        public string AppExeName { get; set; } = "CyteRio.exe";

        /// <summary>
        /// 卸载程序名称不包含扩展名
        /// </summary>
        public string UninstallFileNameWithoutExtension { get; set; } = "Uninstall";
        /// <summary>
        ///  卸载程序名称包含扩展名
        /// </summary>
        public string UninstallFileName => UninstallFileNameWithoutExtension + ".exe";

        /// <summary>
        /// 注册表标识
        /// </summary>
        public RegistryHive RegistryHive { get; set; } = RegistryHive.LocalMachine;
        /// <summary>
        /// x86 还是 x64
        /// </summary>
        public RegistryView RegistryView { get; set; }
        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitializeData()
        {
            SetApp_ProductName();
            SetApp_ProductCode_Version();
            // This runs after SetApp_ProductCode_Version so that the view is looked up with the
            // channel's product code. Otherwise it would use the localized initial value.
            Instance.RegistryView = RegistryHelper.GetRegistryView(Instance.ProductCode);
        }
        /// <summary>
        /// 初始化产品名称
        /// </summary>
        private void SetApp_ProductName()
        {
            // The three channels in the first case group share one name, BZ gets its own, and
            // every other channel falls through to the default name.
            switch (AccountConfig.PackageChannel)
            {
                case Torlavex.Models.App.PublishPlatform.Fenvitor360:
                case Torlavex.Models.App.PublishPlatform.FenvitorIntermodal:
                case Torlavex.Models.App.PublishPlatform.FenvitorAlliances:
                    Instance.ProductName = "幂果看图王";
                    break;
                case Torlavex.Models.App.PublishPlatform.BZ:
                    Instance.ProductName = "看图编辑王";
                    break;
                default:
                    Instance.ProductName = "看图王";
                    break;
            }
        }
        /// <summary>
        /// 初始化产品代码
        /// </summary>
        private void SetApp_ProductCode_Version()
        {

            // Only ProductCode is set here, and ProductVersion keeps its localized initial value.
            // Each listed channel maps to its own fixed code in GUID form.
            switch (AccountConfig.PackageChannel)
            {
                case Torlavex.Models.App.PublishPlatform.EvritraIntermodal:
                    Instance.ProductCode = "{BFC0929F-205E-482C-9F14-66025DAA5FB8}";
                    break;

                case Torlavex.Models.App.PublishPlatform.FenvitorIntermodal:
                    Instance.ProductCode = "{2D0DED8E-8285-4845-BF70-4BD50B175BB2}";
                    break;

                case Torlavex.Models.App.PublishPlatform.FenvitorAlliances:
                    Instance.ProductCode = "{5FD1ACD1-FD4C-4A2A-BF10-08B4B902A901}";
                    break;

                case Torlavex.Models.App.PublishPlatform.Inner:
                    Instance.ProductCode = "{37372302-8709-4480-8B7E-D5B8031DF0D2}";
                    break;

                case Torlavex.Models.App.PublishPlatform.Fenvitor360:
                    Instance.ProductCode = "{B42C6616-BF52-4411-9D8C-CDE425A69645}";
                    break;

                case Torlavex.Models.App.PublishPlatform.Galvorio:
                    Instance.ProductCode = "{ECA2F6E0-881F-4223-9AFE-40ECDBDC3A1C}";
                    break;
                case Torlavex.Models.App.PublishPlatform.Tencent:
                    Instance.ProductCode = "{3C0ED7BC-9164-4888-BC31-FF764D9DE7CE}";
                    break;
                case Torlavex.Models.App.PublishPlatform.Peldevio:
                    Instance.ProductCode = "{1931F066-C43B-4DC7-940E-FF1159523D66}";
                    break;

                case Torlavex.Models.App.PublishPlatform.BZ:
                    Instance.ProductCode = "{51562303-682E-4135-9C2D-C0B8246A655F}";
                    break;
                // A channel without its own case gets this fixed string, which is not in GUID
                // form. InitializeData then looks up the registry view with that string.
                default:
                    Instance.ProductCode = "测试信息0123456789";
                    break;

            }

        }

        /// <summary>
        /// Builds the path of the installed executable from the InstallLocation in the product's
        /// registry entry (found with the current hive and view) plus AppExeName, and reads its
        /// version. Returns an empty string when no file exists at that path.
        /// </summary>
        private string GetApp_Version()
        {
            string installedExe = Path.Combine(RegistryHelper.GetProductInfo(ProductCode, RegistryHive, RegistryView).InstallLocation, AppExeName);
            if (File.Exists(installedExe))
            {
                // GetAssemblyName reads the version from the file's assembly manifest without
                // loading the assembly. It throws for a file that is not a .NET assembly.
                return AssemblyName.GetAssemblyName(installedExe)?.Version.ToString();
            }
            return string.Empty;

        }

        /// <summary>
        /// ProductVersion is overwritten only when a version was found, so an empty result leaves
        /// the localized default in place.
        /// </summary>
        private void SetApp_Version()
        {
            string version = GetApp_Version();
            if (!string.IsNullOrEmpty(version))
            {
                Instance.ProductVersion = version;
            }
        }
    }
}
