using Uninstall.Configs;
using Uninstall.Models;
using Uninstall.Utils;

namespace Uninstall.ViewModels
{
    /// <summary>
    /// 卸载上下文：卸载操作要处理的产品。
    /// </summary>
    public class UninstallContext
    {
        /// <summary>
        /// 产品的卸载信息，产品未安装时为 null
        /// </summary>
        public ProductInfo ProductInfo { get; set; }

        /// <summary>
        /// 主程序的目录：--app-location，否则产品的安装位置
        /// </summary>
        public string AppLocation { get; set; }

        public static UninstallContext Create()
        {
            var productInfo = RegistryHelper.GetProductInfo(AppInfo.Instance.ProductCode, AppInfo.Instance.RegistryHive, AppInfo.Instance.RegistryView);
            // CommandArgs.Value may be null, which is treated like an absent argument.
            string appLocation = CommandArgs.Value?.AppLocation;
            // A blank --app-location counts as absent. With no argument and no installed entry,
            // AppLocation is null.
            return new UninstallContext
            {
                ProductInfo = productInfo,
                AppLocation = string.IsNullOrWhiteSpace(appLocation) ? productInfo?.InstallLocation : appLocation
            };
        }
    }
}
