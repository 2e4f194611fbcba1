/*
 * Backs an invoice request form whose properties hold the order number, invoice title, tax number,
 * address, phone, bank and email fields. Submit requires seven of them, leaving UserEmail and
 * Remark optional. It then asks the server for the state of the order in OrderNumber and reports
 * problems through ToastShow. DownloadPdfCommand opens DownloadPdfUrl through the shell.
 */
using Torlavex.Server;
using Torlavex.UI.Mvvm;
using PictureViewer.Enums;
using PictureViewer.View.Toast;
using System;
using System.Windows.Media;

namespace PictureViewer.ViewModels
{
    public class InvoicingWindowViewModel : UIVm
    {
        #region 字段

        private string _OrderNumber;
        private string _InvoiceHeadUp;
        private string _TaxNumber;
        private string _Address;
        private string _Phone;
        private string _BankName;
        private string _BankAccount;
        private string _UserEmail;
        private string _Remark;
        private ImageSource _qrCode;
        private bool _isOpenSucceedInfo;

        private string _downloadPdfUrl;

        #endregion

        #region 属性

        /// <summary>
        /// 订单号
        /// </summary>
        public string OrderNumber { get => _OrderNumber; set => SetValue(ref _OrderNumber, value); }

        /// <summary>
        /// 发票抬头
        /// </summary>
        public string InvoiceHeadUp { get => _InvoiceHeadUp; set => SetValue(ref _InvoiceHeadUp, value); }
        /// <summary>
        ///  纳税人识别号
        /// </summary>
        public string TaxNumber { get => _TaxNumber; set => SetValue(ref _TaxNumber, value); }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get => _Address; set => SetValue(ref _Address, value); }
        /// <summary>
        /// 电话
        /// </summary>
        public string Phone { get => _Phone; set => SetValue(ref _Phone, value); }

        /// <summary>
        /// 银行名称
        /// </summary>
        public string BankName { get => _BankName; set => SetValue(ref _BankName, value); }
        /// <summary>
        /// 银行账号
        /// </summary>
        public string BankAccount { get => _BankAccount; set => SetValue(ref _BankAccount, value); }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string UserEmail { get => _UserEmail; set => SetValue(ref _UserEmail, value); }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get => _Remark; set => SetValue(ref _Remark, value); }

        /// <summary>
        /// 客服二维码
        /// </summary>
        public ImageSource QrCode { get => _qrCode; set => SetValue(ref _qrCode, value); }

        /// <summary>
        /// 控制成功信息的展示
        /// </summary>
        public bool IsOpenSucceedInfo { get => _isOpenSucceedInfo; set => SetValue(ref _isOpenSucceedInfo, value); }

        /// <summary>
        /// Unlike the other properties, this setter raises no change notification; the value is
        /// only read when DownloadPdf runs.
        /// </summary>
        public string DownloadPdfUrl { get => _downloadPdfUrl; set => _downloadPdfUrl = value; }
        #endregion

        #region 命令

        public RelayCommand SubmitCommand
        {
            // Each read builds a new RelayCommand around Submit, and DownloadPdfCommand does the
            // same for DownloadPdf.
            get { return new RelayCommand(Submit); }
        }

        public RelayCommand DownloadPdfCommand
        {
            get => new RelayCommand(DownloadPdf);
        }

        #endregion
        private void DownloadPdf()
        {
            // UseShellExecute lets the shell open the URL with its default handler instead of
            // treating it as an executable path.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = DownloadPdfUrl, UseShellExecute = true });
        }
        private async void Submit()
        {
            // Hiding the success panel first stops it from staying visible from an earlier
            // attempt.
            IsOpenSucceedInfo = false;
            try
            {
                // Empty strings count as missing, like null. One warning toast covers all seven
                // fields, and nothing is sent to the server.
                if (string.IsNullOrEmpty(OrderNumber) || string.IsNullOrEmpty(InvoiceHeadUp) || string.IsNullOrEmpty(TaxNumber)
                    || string.IsNullOrEmpty(Address) || string.IsNullOrEmpty(Phone) || string.IsNullOrEmpty(BankAccount)
                    || string.IsNullOrEmpty(BankName))
                {
                    ToastShow("请检查必填项！", PictureViewer.Enums.ToastIcons.Warning);
                    return;
                }

                // The lookup is tagged with the AIImage data source, sends the order number as the
                // trade number and uses the app's server configuration.
                var result = await ServerApiHelper.QueryOrderStateAsync(new Torlavex.Server.Models.QueryOrderStateParams()
                {
                    DataSource = Torlavex.Server.Models.OrderDataSource.AIImage,
                    TradeNo = OrderNumber
                }
                , Torlavex.AppBase.AppManager.Current.ServerAppConfig);
                // A successful call with null Data is treated as a wrong order number. A failed
                // call tells the user to contact support instead.
                if (result.Success)
                {
                    if (result.Data == null)
                    {
                        ToastShow("获取失败,请检查订单是否填写正确", PictureViewer.Enums.ToastIcons.Error);
                        return;
                    }
                }
                else
                {
                    ToastShow("获取失败,请联系客服咨询", PictureViewer.Enums.ToastIcons.Error);
                }
            }
            catch (Exception)
            {
                // An exception thrown inside the try ends in this generic toast instead of leaving
                // the async void method.
                ToastShow("异常,请联系客服咨询", PictureViewer.Enums.ToastIcons.Error);
            }

        }
        private void ToastShow(string tipContent, ToastIcons toastIcons = ToastIcons.Error)
        {
            // Each toast is centred on the application's main window, with a dark background
            // parsed from hex and white text. Callers choose only the message and the icon, which
            // defaults to Error.
            ToastView.Show(System.Windows.Application.Current.MainWindow, tipContent, new ToastOptions
            {
                Icon = toastIcons,
                Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#18181A"),
                Location = PictureViewer.Enums.ToastLocation.OwnerCenter,
                Time = 3 * 1000,
                IconSize = 30,
                FontSize = 14,
                Foreground = Brushes.White,
            });
        }
    }
}
