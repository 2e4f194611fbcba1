/*
 * Dialog view model whose only command closes the dialog through the caller-supplied CloseAction,
 * always reporting true.
 */
using HandyControl.Tools.Extension;
using Torlavex.UI.Mvvm;
using System;
using System.Windows.Input;

namespace PictureViewer.ViewModels
{
    internal class GetCouponsWindowViewModel : UIVm , IDialogResultable<bool>
    {
        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        public ICommand CloseCommand { get; private set; }

        public GetCouponsWindowViewModel()
        {
            CloseCommand = new RelayCommand(OnClose);
        }

        private void OnClose()
        {
            this.Result = true;
            // When no CloseAction has been assigned, only Result changes.
            this.CloseAction?.Invoke();
        }
    }
}
