/*
 * Backs a confirm-or-cancel dialog. The view binds Content and OperationCommand. Whoever shows the
 * dialog supplies CloseAction and reads Result once it closes. Any command parameter other than
 * "Confirm" counts as a cancel.
 */
using HandyControl.Tools.Extension;
using Torlavex.UI.Mvvm;
using System;
using System.Windows.Input;

namespace PictureViewer.ViewModels
{
    public class FunctionPreviewViewModel : UIVm, IDialogResultable<bool>
    {

        private string content;
        public bool Result { get; set; }
        public Action CloseAction { get; set; }
        public string Content
        {
            get { return content; }
            set
            {
                SetValue(ref content, value);
            }
        }

        public ICommand OperationCommand { get; private set; }

        public FunctionPreviewViewModel()
        {
            OperationCommand = new RelayCommand<string>(Operation);
        }

        void Operation(string param)
        {
            // The comparison is exact and case-sensitive. A null parameter throws here instead of
            // cancelling.
            if (param.Equals("Confirm"))
            {
                // Result is set before CloseAction runs, so the closer already sees the choice.
                Result = true;
                CloseAction?.Invoke();
            }
            else
            {
                Result = false;
                CloseAction?.Invoke();
            }
        }
    }
}
