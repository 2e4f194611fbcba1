/*
 * Drives the uninstall wizard through one shared view model. RegisterPage stores the pages in
 * order and shows the first one, and RegisterUninstallActions queues the actions. NextPage and
 * PreviousPage move one step and never leave the list. Uninstall runs only from the Unstart state:
 * it switches to the page marked IsUninstallPage, runs every action in order on a background
 * thread while updating Progress, and then advances one page. Pages and actions must be registered
 * before Uninstall is called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Torlavex.UI.Mvvm;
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

    /// <summary>
    /// 卸载进度：向导的页面、卸载操作和卸载状态，所有页面共用一个实例。
    /// </summary>
    public class UninstallProgressVm : UIVm
    {
        public static UninstallProgressVm Instance => SingleInstanceBuilder<UninstallProgressVm>.Get();

        private readonly List<UninstallPageItem> _pages = new List<UninstallPageItem>();
        private readonly List<UninstallAction> _actions = new List<UninstallAction>();

        private UninstallPageItem _currentPage;
        /// <summary>
        /// 主窗口显示的页面
        /// </summary>
        public UninstallPageItem CurrentPage
        {
            get { return _currentPage; }
            private set { this.SetValue(ref _currentPage, value); }
        }

        private UninstallState _state = UninstallState.Unstart;
        public UninstallState State
        {
            get { return _state; }
            private set { this.SetValue(ref _state, value); }
        }

        private int _progress;
        /// <summary>
        /// 已完成的卸载操作，百分比
        /// </summary>
        public int Progress
        {
            get { return _progress; }
            private set { this.SetValue(ref _progress, value); }
        }

        private bool _isRoleB;
        /// <summary>
        /// 显示领取优惠按钮（实验 b 组且不是会员）
        /// </summary>
        public bool IsRoleB
        {
            get { return _isRoleB; }
            set { this.SetValue(ref _isRoleB, value); }
        }

        /// <summary>
        /// 按顺序注册向导页面，并显示第一页
        /// </summary>
        public void RegisterPage(params UninstallPageItem[] pages)
        {
            _pages.AddRange(pages);
            // Every call, including later ones that append more pages, resets the view to the
            // first page in the whole list. With no pages, CurrentPage becomes null.
            CurrentPage = _pages.FirstOrDefault();
        }

        /// <summary>
        /// 按执行顺序注册卸载操作
        /// </summary>
        public void RegisterUninstallActions(params UninstallAction[] actions)
        {
            _actions.AddRange(actions);
        }

        public void NextPage()
        {
            MovePage(1);
        }

        public void PreviousPage()
        {
            MovePage(-1);
        }

        private void MovePage(int step)
        {
            // IndexOf returns -1 when CurrentPage is null or not registered. In that case a step
            // of +1 lands on page 0 and a step of -1 gives -2, which is ignored, as is any step
            // past either end.
            int index = _pages.IndexOf(CurrentPage) + step;
            if (index >= 0 && index < _pages.Count)
            {
                CurrentPage = _pages[index];
            }
        }

        /// <summary>
        /// Shows the uninstall page, runs the actions in order off the UI thread, then shows the
        /// next page. Runs once.
        /// </summary>
        public async Task Uninstall()
        {
            // State changes before the first await, so a second call made while the actions are
            // running returns here at once.
            if (State != UninstallState.Unstart)
            {
                return;
            }
            State = UninstallState.Uninstalling;
            // When no page has IsUninstallPage set, the current page stays on screen.
            CurrentPage = _pages.FirstOrDefault(p => p.IsUninstallPage) ?? CurrentPage;

            var context = UninstallContext.Create();
            await Task.Run(() =>
            {
                for (int i = 0; i < _actions.Count; i++)
                {
                    _actions[i](context);
                    // Integer division gives the percentage. With 3 actions, Progress goes 33, 66,
                    // 100. With no actions the loop never runs and Progress stays 0.
                    Progress = (i + 1) * 100 / _actions.Count;
                }
            });

            // This is reached only if every action returned. An exception from an action surfaces
            // at the await and leaves State at Uninstalling, so later calls return at once.
            State = UninstallState.Uninstalled;
            // Moves to the page registered directly after the uninstall page, or stays put if that
            // page is last.
            NextPage();
        }

        public void Exit()
        {
            Application.Current.Shutdown();
        }
    }
}
