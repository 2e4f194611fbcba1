/*
 * Backs a login window that offers several login-control view models. Clicking one makes it
 * current and opens a QR code view bound to it, owned by the login window when one is bound. Of
 * the controls, only the current one has its AccountLogin event subscribed. When that event fires,
 * the user is stored and the window closes with DialogResult true. BindingWindow must be called
 * first, because every window action checks for null and otherwise does nothing.
 */
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.Server;
using Torlavex.UI.Mvvm;
using PictureViewer.Controls;
using PictureViewer.View;
using QRCoder;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace PictureViewer.ViewModels
{
    public class WeChatAliPayLoginViewModel : UIVm, ILoginWindowVm
    {
        public User User { get ; set; }

        public Window Window { get; private set; }

        public ICommand CloseCommand { get; set; }

        public ObservableCollection<ILoginControlVm> LoginControlVms { get; set; } = new ObservableCollection<ILoginControlVm>();

        private ILoginControlVm _currentLoginControlVm;

        public ILoginControlVm CurrentLoginControlVm
        {
            get
            {
                return _currentLoginControlVm;
            }
            set
            {
                SetValue(ref _currentLoginControlVm, value, OnCurrentLoginControlVmChanged);
            }
        }

        /// <summary>
        /// Moves the handler from the old control to the new one. Removing before adding leaves at
        /// most one subscription from this view model on the new control.
        /// </summary>
        private void OnCurrentLoginControlVmChanged(ILoginControlVm newValue, ILoginControlVm oldValue)
        {
            if (oldValue != null)
            {
                oldValue.AccountLogin -= LoginControlVm_AccountLogin;
            }
            if (newValue != null)
            {
                newValue.AccountLogin -= LoginControlVm_AccountLogin;
                newValue.AccountLogin += LoginControlVm_AccountLogin;
            }
        }

        private void LoginControlVm_AccountLogin(object sender, AccountLoginEventArgs e)
        {
            // The user is stored before closing, so a caller can read User once the dialog returns
            // true. Setting DialogResult requires the window to have been shown with ShowDialog.
            this.User = e.User;
            Torlavex.UI.UIEx.RunOnUI(() =>
            {
                if (Window != null)
                {
                    Window.DialogResult = true;
                    Window.Close();
                }
            });
        }

        public WeChatAliPayLoginViewModel()
        {
            CloseCommand = new UICommand(CloseCommandHandler);
        }

        public ICommand LoginTypeClickCommand => EnsureCommand<ILoginControlVm>(LoginTypeClick);

        private void LoginTypeClick(ILoginControlVm vm)
        {
            CurrentLoginControlVm = vm;
            // Each click creates and shows a new non-modal QRCodeView whose DataContext is the
            // chosen control view model.
            QRCodeView qrCodeView = new QRCodeView();
            if(Window!=null)
                qrCodeView.Owner = Window;
            qrCodeView.DataContext = CurrentLoginControlVm;
            qrCodeView.Show();
        }

        private void CloseCommandHandler()
        {
            if (Window != null)
            {
                Window.Close();
            }
        }

        public void BindingWindow(Window window)
        {
            Window = window;
        }
    }
}
