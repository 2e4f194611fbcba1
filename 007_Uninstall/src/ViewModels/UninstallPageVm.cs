/*
 * Base view model for the uninstall wizard pages; its commands forward to the shared
 * UninstallProgressVm to change page, start uninstalling or exit. Uninstall first removes the
 * NPService service and ignores any error, so the product uninstall still runs. The methods are
 * virtual so that derived pages such as GetDiscountsPageVm can inherit these commands and override
 * a step.
 */
using CamoryUI;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using Torlavex.Models;
using TorlaVex.Config;
using Torlavex.UI.Mvvm;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Uninstall.Models;
using Uninstall.Pages;

namespace Uninstall.ViewModels
{
    public class UninstallPageVm : UIVm
    {

        #region ICommand
        /// <summary>
        /// Each command wraps a virtual method, so a derived page's override is what the command
        /// actually calls.
        /// </summary>
        public ICommand UninstallCommand { get => EnsureCommand(this.Uninstall); }
        public ICommand NextCommand { get => EnsureCommand(Next); }
        public ICommand PreviousCommand { get => EnsureCommand(Previous); }
        public ICommand DonotUninstallCommand { get => EnsureCommand(DonotUninstall); }
        public ICommand CompleteCommand { get => EnsureCommand(Complete); }

        #endregion

        #region 属性 

        /// <summary>
        /// 是否关闭主界面浮窗
        /// </summary>
        private bool _isClosePush = false;
        public bool IsClosePush
        {
            get { return _isClosePush; }
            set { this.SetValue(ref _isClosePush, value); }
        }
        #endregion

        #region 方法
        public virtual void Uninstall()
        {
            try { NPService.NPServiceInstaller.Uninstall(); } catch (Exception) { }
            UninstallProgressVm.Instance.Uninstall();
        }

        /// <summary>
        /// 点击运行弹窗弹出信息反馈页面
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ShowConfigMsgToastAsync()
        {
            // Shows UninstallInform in the host with token "MainWindow" and waits for the Result
            // that UninstallInfomatVM sets; only true starts the uninstall.
            var confirmed = await Dialog.Show<UninstallInform>("MainWindow")
           .Initialize<UninstallInfomatVM>(v => { })
           .GetResultAsync<bool>();
            if (confirmed)
            {
                UninstallProgressVm.Instance.Uninstall();
            }
            return confirmed;
        }
        public virtual void Next()
        {
            UninstallProgressVm.Instance.NextPage();
        }
        public virtual void Previous()
        {
            UninstallProgressVm.Instance.PreviousPage();
        }
        /// <summary>
        /// Declining and finishing both end through the same Exit call.
        /// </summary>
        public virtual void DonotUninstall()
        {
            UninstallProgressVm.Instance.Exit();
        }
        public virtual void Complete()
        {
            UninstallProgressVm.Instance.Exit();
        }
        private void StartApp()
        {
            // Looks for CyteRio.exe next to the running executable, not in the install location.
            string appPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CyteRio.exe");

            // 创建进程启动信息
            System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo();
            processInfo.FileName = appPath;
            processInfo.Arguments = "";
            processInfo.UseShellExecute = true; 
            processInfo.CreateNoWindow = true;

            try
            {
                // 创建进程对象
                using (var process = new System.Diagnostics.Process())
                {
                    process.StartInfo = processInfo;
                    process.Start();
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // 文件未找到
            }
            catch (Exception)
            {
                // 其他异常
            }
        }

        #endregion

    }
}
