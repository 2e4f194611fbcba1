/*
 * Supplies one purchasable item to the goods window logic inherited from GoodsWindowVm. It looks
 * up goods by an id chosen from the running app's publish platform, relabels the first result and
 * selects it. When the user is logged in and in QR-code pay mode, it creates an order for the
 * selected item and shows the returned QR image, flagging an error if that fails. CloseCommand
 * closes the attached window.
 */
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using Torlavex.UI.Mvvm;
using PictureViewer.Helper;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PictureViewer.ViewModels
{
    public class UninstallRetention2Vm:GoodsWindowVm
    {
        #region Command
        public RelayCommand CloseCommand { get; set; }
        public UninstallRetention2Vm()
        {
            this.CloseCommand = new RelayCommand(Close);
        }
       
        #endregion
        #region  Methon
        /// <summary>
        /// A null Window is skipped by the null-conditional call.
        /// </summary>
        private void Close()
        {
            this.Window?.Close();
        }
        #endregion
        #region 方法重写

        /// <summary>
        /// Design mode skips the network call. The first returned item gets its original price set
        /// equal to its price, a fixed name and an empty first description, and is then selected.
        /// An empty or null result leaves goods null, so the first property write throws into the
        /// empty catch and nothing is selected; any other failure is swallowed the same way. The
        /// finally block clears the loading flag in every case.
        /// </summary>
        protected override async Task LoadGoodsAsync()
        {
            if (IsInDesignMode)
            {
                return;
            }
            IsGoodsLoading = true;
            try
            {

                // The platform's one-element id array is the only filter; the result may hold
                // several items, but only the first is used.
                var goodsResult = await AppManager.Current.Payment.GetGoodsByIdsAsync(GetItemPriceById());

                var goods = goodsResult?.FirstOrDefault();
              
                goods.OrgPrice = goods.Price;
                goods.Name = "7天体验会员";
                goods.Desc1 = "";
                SelectGoods(goods);

            }
            catch
            {
            }
            finally
            {
                IsGoodsLoading = false;
            }
        }
        protected override async Task LoadQrcodeAsync()
        {
            // Runs only for a logged-in user in QR mode with a selected item whose id is not
            // blank; otherwise it returns without changing the QR state.
            if (AppManager.Current.Account.IsLogin && IsQrcodePayMode)
            {
                if (!string.IsNullOrWhiteSpace(SelectedGoods?.Id))
                {

                    IsQrcodeLoading = true;
                    QrcodeError = false;
                    try
                    {
                        // The order copies price, type, count and function id from the selected
                        // item and takes the pay type from GetPayTypeInfo.
                        var orderInfo = new OrderInfo()
                        {
                            GoodsId = SelectedGoods.Id,
                            PayType = GetPayTypeInfo().PayType,
                            Price = SelectedGoods.Price,
                            GoodsType = SelectedGoods.GoodsType,
                            BuyCount = SelectedGoods.BuyCount,
                            FunctionId = SelectedGoods.FunctionId,
                            Source = PayHelper.Source
                        };
                        var orderResult = await AppManager.Current.Payment.CreateQrcodeOrderAsync(orderInfo, Window);
                        QrcodeImage = orderResult.QrcodeImage;
                    }
                    catch
                    {
                        QrcodeImage = null;
                        QrcodeError = true;
                    }
                    // Reached after both success and the catch, so the loading flag is cleared
                    // whether or not the order succeeded.
                    IsQrcodeLoading = false;
                }
            }

        }

        /// <summary>
        /// 获取当前产品对应的商品价格ID
        /// </summary>
        /// <returns></returns>
        private string[] GetItemPriceById()
        {
            // Each platform maps to a one-element array of item ids. Platforms not named here fall
            // to the default, which shares TorlavexQ's id.
            switch (AppManager.Current.AppInfo.Platform)
            {
                case PublishPlatform.TorlaVexApp:
                    return new string[] { "" };
                case PublishPlatform.TorlaVexFileExplorer:
                    return new string[] { "" };
                case PublishPlatform.PictureViewer:
                    return new string[] { "02356" };
                case PublishPlatform.AudioPalyer:
                    return new string[] { "02388" };
                case PublishPlatform.NotepadPlus:
                    return new string[] { "" };
                case PublishPlatform.Game:
                    return new string[] { "02389" };
                case PublishPlatform.D2pdf:
                    return new string[] { "02354" };
                case PublishPlatform.DbTable:
                    return new string[] { "02353" };
                case PublishPlatform.Torlavex3D:
                    return new string[] { "02352" };
                case PublishPlatform.KnowCloud:
                    return new string[] { "02355" };
                case PublishPlatform.TorlavexQ:
                    return new string[] { "02351" };
                case PublishPlatform.TorlavexKeyboardmaster:
                    return new string[] { "02676" };
                case PublishPlatform.PlainpicMusic:
                    return new string[] { "02776" };
                // These platforms share the one-element array holding an empty string, like
                // several single cases above.
                case PublishPlatform.PdfConverter:
                case PublishPlatform.VideoPlayer:
                case PublishPlatform.ScreenRecorder:
                case PublishPlatform.Compress:
                case PublishPlatform.Office:
                case PublishPlatform.Browser:
                case PublishPlatform.InputMethod:
                case PublishPlatform.Translator:
                case PublishPlatform.Calendar:
                case PublishPlatform.Cleaner:
                case PublishPlatform.Wallpaper:
                case PublishPlatform.Notes:
                case PublishPlatform.Capture:
                case PublishPlatform.Cad:
                case PublishPlatform.Ocr:
                case PublishPlatform.Mindmap:
                case PublishPlatform.Desktop:
                case PublishPlatform.Disk:
                case PublishPlatform.Mail:
                case PublishPlatform.Recovery:
                case PublishPlatform.Driver:
                case PublishPlatform.Clipboard:
                    return new string[] { "" };
                default:
                    return new string[] { "02351" };
            }
               
               
        }
        #endregion 
    }
}
