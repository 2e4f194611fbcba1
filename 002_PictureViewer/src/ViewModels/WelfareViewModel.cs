/*
 * Backs a welfare popup showing a coupon amount, 50 by default, and a countdown to the end of
 * today. Construction starts the shared timer. Each of the three commands calls
 * UserSpriteWindow.Instance.CloseWindow and detaches its tick handler. OpenVip then reports the
 * click and opens the VIP purchase flow with its parameter, while NoMore stores a local flag.
 */
using Torlavex.AppBase;
using Torlavex.UI.Mvvm;
using PictureViewer.Enums;
using PictureViewer.Analysis;
using PictureViewer.Helper;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using PictureViewer.Controls;

namespace PictureViewer.ViewModels
{
    public class WelfareViewModel : UIVm
    {
        private int _coupon = 50;
        private string _firstNum = "0";
        private string _secondNum = "0";
        private string _thirdNum = "0";
        private string _fourthNum = "0";
        public RelayCommand CloseCommand { get; set; }
        public RelayCommand<string> OpenVipCommand { get; set; }
        public RelayCommand NoMoreCommand { get; set; }
        /// <summary>
        /// Static, so all popups share one timer. Every constructor adds another tick handler to
        /// it, and closing the popup removes that handler and stops the timer.
        /// </summary>
        private static readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render)
        {
            Interval = TimeSpan.FromMilliseconds(41)
        };
        public WelfareViewModel()
        {
            OpenVipCommand = new RelayCommand<string>(OpenVip);
            CloseCommand = new RelayCommand(Close);
            NoMoreCommand = new RelayCommand(NoMore);

            _dispatcherTimer.Tick += DispatcherTimer_Tick;
            _dispatcherTimer.Start();
        }

        private void Close()
        {
            UserSpriteWindow.Instance.CloseWindow();
            _dispatcherTimer.Tick -= DispatcherTimer_Tick;
            // Stopping the shared timer also halts ticks for any other instance whose handler is
            // still attached.
            _dispatcherTimer.Stop();
        }

        private void OpenVip(string Parameter)
        {
            UserSpriteWindow.Instance.CloseWindow();
            _dispatcherTimer.Tick -= DispatcherTimer_Tick;
            _dispatcherTimer.Stop();
            // Reports with a fixed page label first, then opens the purchase flow with
            // PurchaseSetMenu.VIP, the same parameter and the main window as owner.
            AnalysisReportHelper.Report_OpenVipPage("福利界面", Parameter);
            PayHelper.OpenVIP(PurchaseSetMenu.VIP, Parameter,Application.Current .MainWindow);
        }



        private void NoMore()
        {
            UserSpriteWindow.Instance.CloseWindow();
            _dispatcherTimer.Tick -= DispatcherTimer_Tick;
            _dispatcherTimer.Stop();
            // Only this command saves the flag; Close and OpenVip leave it unset.
            AppManager.Current.DataManager.LocalStore.TrySet("WelfareNomorePopUp", true);
        }

        public int Coupon { get => _coupon; set => SetValue(ref _coupon, value); }

        public string FirstNum
        {
            get =>_firstNum;set
            {
                this.SetValue(ref _firstNum, value);
            }
        }

        public string SecondNum
        {
            get =>_secondNum;set
            {
                this.SetValue(ref _secondNum, value);
            }
        }

        public string ThirdNum
        {
            get =>_thirdNum;set
            {
                this.SetValue(ref _thirdNum, value);
            }
        }

        public string FourthNum
        {
            get =>_fourthNum;set
            {
                this.SetValue(ref _fourthNum, value);
            }
        }
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            this.CaculateTime();
        }

        /// <summary>
        /// Counts down to 23:59:59 today and shows milliseconds with three digits. Example: at
        /// 10:00:00.950 the remainder is 13:59:58.050, shown as 13, 59, 58 and 050, where D3 keeps
        /// the leading zero.
        /// </summary>
        private void CaculateTime()
        {
            var endTime = DateTime.Today.Add(new TimeSpan(23,59,59));
            var now = DateTime.Now;
            var ts = endTime - now;
            int day = ts.Days;
            int H = ts.Hours;
            int F = ts.Minutes;
            int S = ts.Seconds; //秒
            int MS = ts.Milliseconds; //毫秒

            if(day<2)
            {
                // Whole days are folded into hours when fewer than two remain; otherwise the
                // fields shift to days, hours, minutes and seconds.
                H = H + day * 24;
                FirstNum = string.Format("{0:D2}", H);
                SecondNum = string.Format("{0:D2}", F);
                ThirdNum = string.Format("{0:D2}", S);
                FourthNum = string.Format("{0:D3}", MS);
            }
            else
            {
                FirstNum = string.Format("{0:D2}", day);
                SecondNum = string.Format("{0:D2}", H);
                ThirdNum = string.Format("{0:D2}", F);
                FourthNum = string.Format("{0:D2}", S);
            }
        }
    }
}
