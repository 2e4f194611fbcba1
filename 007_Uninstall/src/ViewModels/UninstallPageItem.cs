using System;

namespace Uninstall.ViewModels
{
    /// <summary>
    /// 向导的一页；页面在首次显示时创建。
    /// </summary>
    public class UninstallPageItem
    {
        private readonly Func<object> _createPage;
        private object _page;

        private UninstallPageItem(Func<object> createPage, bool isUninstallPage)
        {
            _createPage = createPage;
            IsUninstallPage = isUninstallPage;
        }

        /// <summary>
        /// 卸载进行时显示的页面
        /// </summary>
        public bool IsUninstallPage { get; }

        /// <summary>
        /// The page is built on first read and reused after that. A factory that returns null would
        /// run again on every read.
        /// </summary>
        public object Page => _page ?? (_page = _createPage());

        public static UninstallPageItem Create<TPage>() where TPage : new()
        {
            // Pages made this way are not uninstall pages.
            return Create<TPage>(false);
        }

        public static UninstallPageItem Create<TPage>(bool isUninstallPage) where TPage : new()
        {
            return new UninstallPageItem(() => new TPage(), isUninstallPage);
        }
    }
}
