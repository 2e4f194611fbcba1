/*
 * Backs a yes/no confirmation dialog. Bound properties supply the title, message, button captions
 * and an icon geometry, and the two commands decide the outcome. The Yes handler sets Result to
 * true before invoking CloseAction, while No only closes the dialog. Result therefore stays false
 * unless Yes was chosen. The host must assign CloseAction, or neither command closes anything.
 */
using HandyControl.Tools.Extension;
using Torlavex.UI.Mvvm;
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace PictureViewer.ViewModels
{
    public class AskViewModel : UIVm, IDialogResultable<bool>
    {
        private string _title;
        public string Title
        {
            get => _title;
            set => SetValue(ref _title, value);
        }

        private string _content;
        public string Content
        {
            get => _content;
            set => SetValue(ref _content, value);
        }

        private string _yesButtonContent;
        public string YesButtonContent
        {
            get => _yesButtonContent;
            set => SetValue(ref _yesButtonContent, value);
        }

        private string _nobuttonContent;
        public string NoButtonContent
        {
            get => _nobuttonContent;
            set => SetValue(ref _nobuttonContent, value);
        }

        private Geometry _tipGeo;
        public Geometry TipGeo
        {
            get => _tipGeo;
            set => SetValue(ref _tipGeo, value);
        }

        public ICommand YesCommand { get; set; }

        public ICommand NoCommand { get; set; }

        /// <summary>
        /// Read by the dialog host through IDialogResultable; it is true only after
        /// YesCommandHandler has run.
        /// </summary>
        public bool Result { get; set; }

        public Action CloseAction { get; set ; }

        public AskViewModel()
        {
            this.YesCommand = new UICommand(YesCommandHandler);
            this.NoCommand = new UICommand(NoCommandHandler);
        }

        public void YesCommandHandler()
        {
            Result = true;
            CloseAction?.Invoke();
        }

        public void NoCommandHandler()
        {
            CloseAction?.Invoke();
        }
    }
}
