namespace Uninstall.Models
{
    /// <summary>
    /// 产品信息
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// 注释
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 显示版本
        /// </summary>
        public string DisplayVersion { get; set; }

        /// <summary>
        /// 安装日期
        /// </summary>
        public string InstallDate { get; set; }

        /// <summary>
        /// 安装位置
        /// </summary>
        public string InstallLocation { get; set; }

        /// <summary>
        /// 发行人
        /// </summary>
        public string Publisher { get; set; }

        /// <summary>
        /// 静默卸载命令行
        /// </summary>
        public string QuietUninstallString { get; set; }
    }
}
