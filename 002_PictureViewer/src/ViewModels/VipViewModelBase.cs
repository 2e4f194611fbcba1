/*
 * Base class for purchase-window view models. It exposes goods and pay-type lists, selection
 * commands, login, logout and close, and runs the shared load sequence. LoadedAsync subscribes to
 * the payment service's QR expiry event and calls the subclass's OnLoadingAsync. It then reads the
 * login state, loads pay types and goods, and calls OnLoadedAsync, subscribing to login changes
 * only at the end. Expiry and login events go to the abstract QrCodeCacheExpired and
 * OnLoginedAsync, so each subclass decides how to refresh its code. Unloaded removes only the
 * login handler.
 */
using GalaSoft.MvvmLight;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.Server;
using ImTools;
using Torlavex.UI.Mvvm;
using PictureViewer.Controls;
using QRCoder;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Torlavex.UI;
using System.Windows.Threading;
using Torlavex.Common;
using PictureViewer.View;

namespace PictureViewer.ViewModels
{
    public abstract class VipViewModelBase : GoodsWindowVmBase
    {
        private bool _isLogin;
        private GoodsInfo _selectGoods;
        private PayTypeInfo _selectPayType;
        /// <summary>
        /// The QR order currently shown; subclasses set it and compare its OutTradeNo with expiry
        /// events.
        /// </summary>
        protected QrcodeModel CurrentQrcodeModel { get; set; }

        /// <summary>
        /// Raised for any order whose QR query period ends; the subclass filters by order number.
        /// </summary>
        protected abstract Task QrCodeCacheExpired(PayArgs e);

        /// <summary>
        /// First step of LoadedAsync, run before the login state or either list is read.
        /// </summary>
        protected abstract Task OnLoadingAsync();

        /// <summary>
        /// Runs after the pay types and goods have been requested, even when loading them threw.
        /// </summary>
        protected abstract Task OnLoadedAsync();

        /// <summary>
        /// Runs on each login state change, after IsLogin has been updated.
        /// </summary>
        protected abstract Task OnLoginedAsync();

        public override string WindowName => "Vip特权购买";

        public override string Version => AppManager.Current.AppInfo.Version;

        public ICommand CloseCommand => EnsureCommand(CloseCommandHandler);

        /// <summary>
        /// The view passes in its Window here; CloseCommand does nothing until this has run.
        /// </summary>
        public ICommand LoadedCommand => EnsureCommand<Window>(LoadedCommandHandler);

        public ICommand LoginCommand => EnsureCommand(LoginCommandHandler);

        public ICommand LogoutCommand => EnsureCommand(LogoutCommandHandler);


        public ICommand PayCommand => EnsureCommand(PayCommandHandler);

        public ICommand CustomServiceCommand => EnsureCommand(CustomServiceCommandHandler);

        public ICommand SelectGoodsCommand => EnsureCommand<GoodsInfo>(SelectGoodsCommandHandler);

        public ICommand SelectPayTypeCommand => EnsureCommand<PayTypeInfo>(SelectPayTypeCommandHandler);

        public bool IsLogin { get => _isLogin; set => SetValue(ref _isLogin, value); }

        public GoodsInfo SelectedGoods { get => _selectGoods; set => SetValue(ref _selectGoods, value); }

        public PayTypeInfo SelectedPayType { get => _selectPayType; set => SetValue(ref _selectPayType, value); }

        public ObservableCollection<GoodsInfo> GoodsCollection { get; } = new ObservableCollection<GoodsInfo>();

        public ObservableCollection<PayTypeInfo> PayTypeCollection { get; } = new ObservableCollection<PayTypeInfo>();



        private void SelectGoodsCommandHandler(GoodsInfo goodsInfo)
        {
            SelectedGoods = goodsInfo;
        }

        private void SelectPayTypeCommandHandler(PayTypeInfo info)
        {
            SelectedPayType = info;
        }

        #region Weixin

        private void PayCommandHandler()
        {

        }



        #endregion Weixin

        private void CustomServiceCommandHandler()
        {

        }

        private async void LogoutCommandHandler()
        {
            await AppManager.Current.Account.LogoutAsync();
        }

        private async void LoginCommandHandler()
        {
            // The login dialog is owned by the application's main window, not by this purchase
            // window.
            await AppManager.Current.Account.LoginAsync(Application.Current.MainWindow);
        }

        private void LoadedCommandHandler(Window window)
        {
            Window = window;
        }

        protected virtual void CloseCommandHandler()
        {
            if (Window != null)
            {
                Window.Close();
            }
        }
        // 加载支付方式列表
        public override async Task LoadedAsync()
        {
            var exp = AppManager.Current.Payment.AutoQueryQrcodePayStateExpiredTime;

            AppManager.Current.Payment.AutoQueryQrcodePayStateExpired += Payment_QrcodeCacheExpired;
            await OnLoadingAsync();
            IsLogin = AppManager.Current.Account.IsLogin;
            
            try
            {
                //加载支付方式
                AppManager.Current.Payment.GetAllPayTypes().ForEach(p =>
                {
                    UIEx.RunOnUI(() =>
                    {
                        PayTypeCollection.Add(p);
                    });
                });
                //加载商品信息列表

                (await AppManager.Current.Payment.GetGoodsAsync()).OrderByDescending(g => g.Price).ToArray().ForEach(g =>
                {
                    UIEx.RunOnUI(() =>
                    {
                        GoodsCollection.Add(g);
                    });
                });
            }
            catch (Exception e)
            {
                AppManager.Current.Analysis.SendExceptionEvent(e);
            }
            await OnLoadedAsync();
            // Subscribed last, so login changes during loading are not handled; IsLogin was read
            // earlier in this method.
            AppManager.Current.Account.LoginStateChanged += Account_LoginStateChanged;
        }

        private async void Payment_QrcodeCacheExpired(object sender, PayArgs e)
        {
            await QrCodeCacheExpired(e);
        }

        public override void Unloaded()
        {
            AppManager.Current.Account.LoginStateChanged -= Account_LoginStateChanged;
        }
        private async void Account_LoginStateChanged(object sender, EventArgs e)
        {
            IsLogin = AppManager.Current.Account.IsLogin;
            await OnLoginedAsync();
        }
    }
}
