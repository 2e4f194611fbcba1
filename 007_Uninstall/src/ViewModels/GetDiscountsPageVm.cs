/*
 * View model for a discounts page that shows a price and a growing claimed count, and can launch
 * the installed main program and exit. The count starts from the value stored in TempConfig plus a
 * random 10 to 199. A DispatcherTimer then adds 1 or 2 at random intervals of 1 to 9 seconds, and
 * each new total is saved back to TempConfig. The install folder comes from the --app-location
 * option, or from the registry when that is blank.
 */
using CamoryUI;
using System;
using System.Windows.Input;
using Uninstall.Configs;
using Uninstall.Utils;

namespace Uninstall.ViewModels
{
    public class GetDiscountsPageVm : UninstallPageVm
    {
        private double _price = 9.00;
        private int _claimedCount;
        private System.Windows.Threading.DispatcherTimer _claimedCountTimer;
        public GetDiscountsPageVm()
        {
            // For example, a stored count of 500 and a draw of 37 show 537, which is saved at once
            // so the next instance starts from there.
            this.ClaimedCount = TempConfig.Instance.ClaimedCount + new Random().Next(10, 200);
            TempConfig.Instance.ClaimedCount = this.ClaimedCount;

            StartClaimedCountTimer();

            this.Price = this.SetUninstallDynamic();
        }


        public double Price
        {
            get { return _price; }
            set { this.SetValue(ref _price, value); }
        }

        public int ClaimedCount
        {
            get { return _claimedCount; }
            set { this.SetValue(ref _claimedCount, value); }
        }

        public ICommand GetDiscountsCommand { get => EnsureCommand(GetDiscounts); }

        public double SetUninstallDynamic()
        {
            return 9.00;
        }
        /// <summary>
        /// 启动主程序领取优惠，并退出卸载程序。
        /// </summary>
        public virtual void GetDiscounts()
        {
            string appDir = CommandArgs.Value?.AppLocation;

            // If both the option and the registry give a blank location, a warning is shown and
            // the uninstaller keeps running.
            if (string.IsNullOrWhiteSpace(appDir))
            {
                appDir = RegistryHelper.GetProductInfo(AppInfo.Instance.ProductCode, AppInfo.Instance.RegistryHive, AppInfo.Instance.RegistryView)?.InstallLocation;
                if (string.IsNullOrWhiteSpace(appDir))
                {
                    CUI.ShowWarningMessageBox(CUI.GetLang("L_Msg_NotFoundInstalledApp"));
                    return;
                }
            }

            string appPath;
            // Path.Combine throws on illegal path characters, which is treated the same as a
            // missing install.
            try
            {
                appPath = System.IO.Path.Combine(appDir, AppInfo.Instance.AppExeName);
            }
            catch
            {
                CUI.ShowWarningMessageBox(CUI.GetLang("L_Msg_NotFoundInstalledApp"));
                return;
            }

            // Runs the main program with --uninstall-act, then exits whatever TryRun returned.
            ProcessHelper.TryRun(appPath, "--uninstall-act", false);

            UninstallProgressVm.Instance.Exit();
        }

        private void StartClaimedCountTimer()
        {
            // The lock and null check stop a second call from attaching another timer.
            lock (this)
            {
                if (_claimedCountTimer == null)
                {
                    _claimedCountTimer = new System.Windows.Threading.DispatcherTimer();
                    _claimedCountTimer.Interval = GetClaimedCountTimerInterval();
                    _claimedCountTimer.Tick += ClaimedCountTimer_Tick;
                    _claimedCountTimer.Start();
                }
            }
        }
        private void ResetClaimedCountTimer()
        {
            lock (this)
            {
                if (_claimedCountTimer != null)
                {
                    _claimedCountTimer.Stop();
                    // Each restart draws a new random interval, so the ticks come at uneven
                    // spacing.
                    _claimedCountTimer.Interval = GetClaimedCountTimerInterval();
                    _claimedCountTimer.Start();
                }
            }
        }
        private void StopClaimedCountTimer()
        {
            lock (this)
            {
                if (_claimedCountTimer != null)
                {
                    _claimedCountTimer.Stop();
                    _claimedCountTimer.Tick -= ClaimedCountTimer_Tick;
                    _claimedCountTimer = null;
                }
            }
        }
        private TimeSpan GetClaimedCountTimerInterval()
        {
            return TimeSpan.FromSeconds(new Random().Next(1, 10));
        }
        private void ClaimedCountTimer_Tick(object sender, EventArgs e)
        {
            // The timer is re-armed with a fresh interval before the count grows. For example, 537
            // becomes 538 or 539.
            ResetClaimedCountTimer();

            this.ClaimedCount += new Random().Next(1, 3);
            TempConfig.Instance.ClaimedCount = this.ClaimedCount;
        }
    }
}
