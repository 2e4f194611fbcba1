// Stand-in for the maker's framework entry point (Torlavex.AppBase.AppManager): holds the local
// services of the running app (IoC container, local store, analytics, A/B roles, sign-in, billing).
// Data lives under %AppData%\<AppName>. No server is called.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Torlavex.AppBase.Account;
using Torlavex.AppBase.Data;
using Torlavex.AppBase.Pay;
using Torlavex.AppPlugs.Models;
using Torlavex.Common;
using Torlavex.Server;
using Torlavex.UI.Mvvm;

namespace Torlavex.AppBase
{
    public class AppManager
    {
        public static AppManager Current { get; } = new AppManager();

        private AppConfig _appConfig;
        private readonly AppInfo _defaultAppInfo = new AppInfo();
        private DataManager _dataManager;
        private AccountManager _account;
        private PaymentManager _payment;

        private AppManager()
        {
            DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PictureViewer");
            Analysis = new AnalysisManager(DataDir);
            Ioc = new AppIoc();
        }

        public string DataDir { get; }

        public AnalysisManager Analysis { get; }

        public AppIoc Ioc { get; }

        public ABTest ABTest => ABTest.Instance;

        public AppInfo AppInfo => _appConfig?.AppInfo ?? _defaultAppInfo;

        public ServerAppConfig ServerAppConfig { get; } = new ServerAppConfig();

        /// <summary>The managers registered through AppIocEx, or the plain ones when none was registered.</summary>
        public DataManager DataManager => _dataManager ?? (_dataManager = Ioc.IsRegistered(typeof(DataManager)) ? Ioc.Resolve<DataManager>() : new DataManager());

        public AccountManager Account => _account ?? (_account = Ioc.IsRegistered(typeof(AccountManager)) ? Ioc.Resolve<AccountManager>() : new AccountManager());

        public PaymentManager Payment => _payment ?? (_payment = Ioc.IsRegistered(typeof(PaymentManager)) ? Ioc.Resolve<PaymentManager>() : new PaymentManager());

        /// <summary>Raised once InitAnalysisAsync has read the local A/B roles.</summary>
        public event EventHandler AnalysisAndABTestInitComplated;

        public void EnabledDevLogs()
        {
            TorlavexDev.Logger.Enabled = true;
        }

        public void SetAppConfig(AppConfig config)
        {
            _appConfig = config;
        }

        /// <summary>
        /// The A/B configuration URL the app names is not downloaded: roles come from the local
        /// file (see ABTest).
        /// </summary>
        public Task InitAnalysisAsync()
        {
            ABTest.Load();
            AnalysisAndABTestInitComplated?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>No plug-in goods windows are configured locally, so none opens.</summary>
        public bool TryOpenGoodsWindowFromPlug(WindowOpenType openType)
        {
            return false;
        }

        /// <summary>Opens the folder holding the dev log.</summary>
        public void OpenDevWindow()
        {
            Directory.CreateDirectory(DataDir);
            System.Diagnostics.Process.Start(DataDir);
        }

        /// <summary>Feedback is not sent anywhere: the command opens the data folder with the logs.</summary>
        public ICommand OpenFeedbackWindowCommand => new UICommand(OpenDevWindow);
    }
}
