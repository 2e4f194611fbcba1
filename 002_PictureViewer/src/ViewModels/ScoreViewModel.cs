/*
 * Backs a rating dialog whose commands each close the dialog through CloseAction; the two feedback
 * commands also log an analytics event, then open the app's feedback window or launch a Store
 * review link. If the host never sets CloseAction, closing is skipped and the rest still runs.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using HandyControl.Tools.Extension;
using PictureViewer.Analysis;
using System;

namespace PictureViewer.ViewModels
{
    public class ScoreViewModel : ViewModelBase, IDialogResultable<bool>
    {
        public bool Result { get; set; }

        public Action CloseAction { get; set; }


        public RelayCommand CloseCommand { get; set; }

        public RelayCommand GoEncourageCommand { get; set; }
        public RelayCommand GoComplaintCommand { get; set; }

        public ScoreViewModel()
        {

            this.CloseCommand = new RelayCommand(this.Close);
            this.GoEncourageCommand = new RelayCommand(this.GoEncourage);
            this.GoComplaintCommand = new RelayCommand(this.GoComplaint);
        }

        private void GoComplaint()
        {
            AnalysisReportHelper.Report_General("GoComplaint");
            this.CloseAction?.Invoke();

            // The feedback command receives this view model as its parameter.
            Torlavex.AppBase.AppManager.Current.OpenFeedbackWindowCommand.Execute(this);
        }

        private void GoEncourage()
        {
            AnalysisReportHelper.Report_General("GoEncourage");
            this.CloseAction?.Invoke();


            string msStoreLink = "ms-windows-store://review/?productid=YOUR_PRODUCT_ID";

            if (string.IsNullOrWhiteSpace(msStoreLink))
            {
                return;
            }

            // The URI is passed to Process as its file name; disposing the Process after Start
            // does not end the launched program.
            using (System.Diagnostics.Process process = new System.Diagnostics.Process())
            {
                process.StartInfo = new System.Diagnostics.ProcessStartInfo(msStoreLink);
                process.Start();
            }
        }

        private void Close()
        {
            this.CloseAction?.Invoke();
        }
    }
}
