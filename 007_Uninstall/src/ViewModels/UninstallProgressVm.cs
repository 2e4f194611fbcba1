using Uninstall.Utils;

namespace Uninstall.ViewModels
{
    /// <summary>
    /// 卸载操作
    /// </summary>
    public delegate void UninstallAction(UninstallContext context);

    /// <summary>
    /// 卸载状态
    /// </summary>
    public enum UninstallState
    {
        /// <summary>
        /// 未开始
        /// </summary>
        Unstart,
        /// <summary>
        /// 卸载中
        /// </summary>
        Uninstalling,
        /// <summary>
        /// 已完成
        /// </summary>
        Uninstalled
    }
}
