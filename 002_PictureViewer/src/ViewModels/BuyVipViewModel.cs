/*
 * Lists the purchasable VIP price options. LoadedAsync fetches goods from the payment service,
 * wraps each one in MsWrapPriceItemModel, orders them by OriginalPrice descending and fills
 * PrivilegeItems. The highest-priced item becomes SelectedPrice. A null or empty response sets
 * ErrMsg instead. IsBusy is derived from those two values, so it is true until items arrive or an
 * error is set. The command handlers and the lifecycle overrides have empty bodies here.
 */
using Torlavex.AppBase;
using PictureViewer.Interfaces;
using PictureViewer.Tool.Help;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PictureViewer.Tool;
using PictureViewer.Models;
using Torlavex.AppBase.Account;
using Torlavex.Models;
using Torlavex.Models.App;
using System.ComponentModel.Design;
using Torlavex.AppBase.Pay;
using static PictureViewer.Tool.Help.LanguageHelper;

namespace PictureViewer.ViewModels
{
    public class BuyVipViewModel : VipViewModelBase
    {

        public ICommand SelectedPriceCommand =>
            EnsureCommand(SelectedPriceCommandHandler);

        public ICommand BuyCommand =>
            EnsureCommand(BuyCommandHandler);



        private bool _isShowDiscount;
        public ObservableCollection<MsWrapPriceItemModel> PrivilegeItems { get; set; } = new ObservableCollection<MsWrapPriceItemModel>();

        private string _errMsg;
        public string ErrMsg
        {
            get => _errMsg;
            set => SetValue(ref _errMsg, value);
        }

        /// <summary>
        /// Computed with no backing field: it is true while the list is empty and no error is set;
        /// adding items does not raise a change for it, so GetPrice notifies it explicitly.
        /// </summary>
        public bool IsBusy => PrivilegeItems.Count == 0 && ErrMsg == null;

        private bool _isShowReadyBy;
        public bool IsShowReadyBuy
        {
            get => _isShowReadyBy;
            set => SetValue(ref _isShowReadyBy, value);
        }


        private MsWrapPriceItemModel _selectedPrice;
        public MsWrapPriceItemModel SelectedPrice
        {
            get => _selectedPrice;
            set => SetValue(ref _selectedPrice, value);
        }

        public bool IsShowDiscount
        {
            get => _isShowDiscount;
            set => SetValue(ref _isShowDiscount, value);
        }

        private bool _isShowSubcribe;

        public bool IsShowSubcribe
        {
            get => _isShowSubcribe;
            set => SetValue(ref _isShowSubcribe, value);
        }

        public BuyVipViewModel()
        {

        }

        private void SelectedPriceCommandHandler()
        {
        }

        private async void BuyCommandHandler()
        {

        }

        public override async Task LoadedAsync()
        {
            await GetPrice();
        }

        private async Task GetPrice()
        {
            var response = await AppManager.Current.Payment.GetGoodsAsync();
            // A null or empty response stores the localized "GetPriceFail" message and leaves
            // PrivilegeItems empty, so IsBusy turns false through ErrMsg.
            if (response == null || response.Count() == 0)
            {
                ErrMsg = LanguageHelper.GetValue("GetPriceFail");
                return;
            }
            // Sorts highest original price first; for example, originals 30, 90 and 60 become 90,
            // 60, 30, and the 90 item is the one selected.
            var prices = response.Select(v => new MsWrapPriceItemModel(v)).OrderByDescending(v => v.OriginalPrice).ToArray();

            // Captured before the loop, so SelectedPrice ends up as the first (most expensive)
            // item, whatever order the items are added in.
            var fistItem = prices.FirstOrDefault();
            foreach (var item in prices)
            {
                PrivilegeItems.Add(item);
                SelectedPrice = fistItem;
            }
            // Raised once after the list is filled, so a binding on IsBusy refreshes when loading
            // ends.
            OnPropertyChanged(nameof(IsBusy));
        }

        protected override Task OnLoadedAsync()
        {
            return Task.CompletedTask;
        }

        protected override Task OnLoadingAsync()
        {
            return Task.CompletedTask;
        }

        protected override Task QrCodeCacheExpired(PayArgs e)
        {
            return Task.CompletedTask;
        }

        protected override Task OnLoginedAsync()
        {
            return Task.CompletedTask;
        }
    }
}
