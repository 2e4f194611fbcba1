/*
 * Opens the purchase and retention windows through the app's payment service, and opens the rating
 * dialog. Each method that opens a purchase window returns the service's result and stores today's
 * date under "TodayOpenVip" in the local store. The variants differ in window and view-model
 * types, in whether they set the static Source first, and in what they report to analytics. The
 * close-retention variant can return false without opening anything.
 */
using System;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using TorlaVex.Config;
using Torlavex.AppBase;
using PictureViewer.Analysis;
using PictureViewer.Enums;
using PictureViewer.View;
using PictureViewer.View.VipPay;
using PictureViewer.ViewModels;
using Window = System.Windows.Window;

namespace PictureViewer.Helper
{
    public class PayHelper
    {
        /// <summary>
        /// Holds the source from the last purchase call that took one, until the next such call
        /// overwrites it.
        /// </summary>
        public static string Source { get; set; }

        public static int ViewPictrueCount { get; set; }

        public static bool OpenVIP(Type windowType, Type vmType, Window windowOwner = null)
        {
            bool result = AppManager.Current.Payment.OpenCustomGoodsWindow(windowType, vmType, windowOwner, null);
            // The date is stored even when the window returns false.
            StoreEx.TrySet(AppManager.Current.DataManager.LocalStore, "TodayOpenVip", DateTime.Today, null);
            return result;
        }

        public static bool OpenVIP(PurchaseSetMenu purchaseSetMenu, string source, Window windowOwner = null)
        {
            Source = source;
            // Assigned to the view model type's static member before the window is opened.
            LatestBuyVipWindowViewModel.SetMenu = purchaseSetMenu;
            bool result = AppManager.Current.Payment.OpenCustomGoodsWindow(typeof(LatestBuyVipWindow), typeof(LatestBuyVipWindowViewModel), windowOwner, null);
            StoreEx.TrySet(AppManager.Current.DataManager.LocalStore, "TodayOpenVip", DateTime.Today, null);
            return result;
        }

        public static bool OpenUninstallVip(string source, Window windowOwner = null)
        {
            Source = source;
            AnalysisReportHelper.Report_OpenVipPage("UninstallRetention", "");
            bool result = AppManager.Current.Payment.OpenCustomGoodsWindow(typeof(UninstallRetentionPage2), typeof(UninstallRetention2Vm), windowOwner, null);
            StoreEx.TrySet(AppManager.Current.DataManager.LocalStore, "TodayOpenVip", DateTime.Today, null);
            return result;
        }

        public static bool OpenCloseRetention(string source, Window windowOwner = null)
        {
            // Returns false without opening a window or storing a date for role "b" of this test,
            // or for a VIP user.
            if (AppManager.Current.ABTest.IsRole("CloseRetentionTest_0922", "b") || AppManager.Current.Account.User.IsVip)
            {
                return false;
            }
            Source = source;
            AnalysisReportHelper.Report_OpenVipPage("CloseAppRetention", "");
            bool result = AppManager.Current.Payment.OpenCustomGoodsWindow(typeof(CloseAppRetentionWindow), typeof(CloseAppRetentionViewModel), windowOwner, null);
            StoreEx.TrySet(AppManager.Current.DataManager.LocalStore, "TodayOpenVip", DateTime.Today, null);
            return result;
        }

        public static void OpenScoreView()
        {
            StoreEx.TryGet(AppManager.Current.DataManager.LocalStore, "NoMoreShowScoreView", out bool noMoreShow);
            // Shown only on the default package channel while the NoMoreShowScoreView flag is not
            // true. The flag is set right after, so the view appears once.
            if (AccountConfig.PackageChannel == default && !noMoreShow)
            {
                AnalysisReportHelper.Report_PageLoad("引导评分");
                // The result task is discarded, so the flag below is set without waiting for the
                // user's answer.
                _ = Dialog.Show<ScoreControl>("Main").GetResultAsync<bool>();
                StoreEx.TrySet(AppManager.Current.DataManager.LocalStore, "NoMoreShowScoreView", true, null);
            }
        }
    }
}
