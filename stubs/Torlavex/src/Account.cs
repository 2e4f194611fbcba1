// Stand-in for the maker's sign-in service (Torlavex.AppBase.Account.AccountManager and the Lenovo
// account registration): plain, nobody is signed in and no user is VIP. Only a test's own call to
// SetUser signs a user in.
using System;
using System.Threading.Tasks;
using System.Windows;
using Torlavex.AppBase.Account;
using Torlavex.Models.App;

namespace Torlavex.AppBase
{
    public class AccountLoginEventArgs : EventArgs
    {
        public AccountLoginEventArgs(User user)
        {
            User = user;
        }

        public User User { get; }
    }

    /// <summary>One way of signing in (e.g. a QR code) shown by a login window.</summary>
    public interface ILoginControlVm
    {
        event EventHandler<AccountLoginEventArgs> AccountLogin;

        System.Windows.Media.ImageSource QrcodeImage { get; }
    }

    public interface ILoginWindowVm
    {
        User User { get; set; }
    }

    public static class AccountManagerEx
    {
        /// <summary>There is no account server: the user stays as it is.</summary>
        public static Task<bool> TryUpdateUserAsync(this AccountManager account)
        {
            return Task.FromResult(false);
        }
    }
}

namespace Torlavex.AppBase.Account
{
    public class AccountManager
    {
        private static readonly User NobodyUser = new User();
        private User _user;

        /// <summary>The signed-in user; a plain non-VIP user when nobody is signed in.</summary>
        public User User => _user ?? NobodyUser;

        public bool IsLogin => _user != null;

        public LoginState LoginState { get; private set; } = LoginState.LogOut;

        public event EventHandler LoginStateChanged;

        public event EventHandler UserChanged;

        /// <summary>No sign-in service is reachable: nobody gets signed in.</summary>
        public Task<bool> LoginAsync(object owner = null)
        {
            return Task.FromResult(IsLogin);
        }

        public Task<bool> AutoLoginAsync()
        {
            return Task.FromResult(IsLogin);
        }

        public Task LogoutAsync()
        {
            SetUser(null);
            return Task.CompletedTask;
        }

        /// <summary>For tests: signs the given user in (null signs out).</summary>
        public void SetUser(User user)
        {
            _user = user;
            LoginState = user == null ? LoginState.LogOut : LoginState.LoginSuccess;
            LoginStateChanged?.Invoke(this, EventArgs.Empty);
            UserChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RegisterUserWindow(Type windowType)
        {
            UserWindowType = windowType;
        }

        internal Type UserWindowType { get; private set; }
    }

    public class LenovoConfig
    {
        public long AppId { get; set; }
        public long MchId { get; set; }
        public string PrivateKey { get; set; }
    }

    public class LenovoAccountOptions
    {
        public LenovoConfig ApiConfig { get; set; }
    }

    /// <summary>The Lenovo sign-in is registered but never signs anybody in.</summary>
    public static class LenovoEx
    {
        public static void RegisterLenovoAccount(AccountManager account, Action<LenovoAccountOptions> configure)
        {
            var options = new LenovoAccountOptions();
            configure?.Invoke(options);
        }

        public static void UseLenovoAccount(AccountManager account)
        {
        }
    }
}

namespace Torlavex.AppBase
{
    using Torlavex.AppBase.Account;

    /// <summary>
    /// The AccountManager members that take WPF types, kept apart so AccountManager itself loads
    /// where WPF is missing (tests under Mono).
    /// </summary>
    public static class AccountManagerWindowEx
    {
        /// <summary>Shows the registered user window for the signed-in user.</summary>
        public static void ShowUserWindow(this AccountManager account, Window owner = null)
        {
            if (account.UserWindowType == null || !account.IsLogin)
            {
                return;
            }
            var window = (Window)Activator.CreateInstance(account.UserWindowType);
            if (owner != null && owner.IsLoaded)
            {
                window.Owner = owner;
            }
            window.Show();
        }
    }
}
