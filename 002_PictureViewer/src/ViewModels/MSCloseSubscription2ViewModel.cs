/*
 * Loads the price of one product when the view loads and exposes it for binding. LoadedAsync
 * awaits GetPrice, which asks the payment service for the IDs from GetItemPriceById. A null
 * result, or any count other than one, sets ErrMsg to a localized failure text and stops there.
 * Otherwise each result is renamed, wrapped in MsWrapPriceItemModel and added to PrivilegeItems in
 * descending OriginalPrice order, and the first item becomes SelectedPrice. IsBusy is computed
 * from PrivilegeItems and ErrMsg rather than stored.
 */
using Newtonsoft.Json;

using Torlavex.AppBase;
using Torlavex.Models.App;
using PictureViewer.Models;
using PictureViewer.Tool.Help;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;


namespace PictureViewer.ViewModels
{
	public class MSCloseSubscription2ViewModel : VipViewModelBase
	{
		private bool _isShowDiscount;
		private bool _isShowSubcribe;
		private MsWrapPriceItemModel _selectedPrice;
		private bool _isShowReadyBy;
		private string _errMsg;

		public MSCloseSubscription2ViewModel()
		{

		}
		public ICommand SelectedPriceCommand => this.EnsureCommand(SelectedPriceCommandHandler);
		public ICommand BuyCommand => this.EnsureCommand(BuyCommandHandler);
		public string ErrMsg { get => _errMsg; set => this.SetValue(ref _errMsg, value); }
		public bool IsBusy
		{
			get
			{
				// True only while no items have loaded and no error has been recorded. Because the
				// value is computed, listeners learn of a change only from the explicit
				// notification at the end of GetPrice.
				return PrivilegeItems.Count == 0 && ErrMsg == null;
			}
		}


		public bool IsShowReadyBuy
		{
			get => _isShowReadyBy; set => this.SetValue(ref _isShowReadyBy, value);
		}
		public MsWrapPriceItemModel SelectedPrice { get => _selectedPrice; set => this.SetValue(ref _selectedPrice, value); }
		/// <summary>
		/// 是否显示优惠
		/// </summary>
		public bool IsShowDiscount { get => _isShowDiscount; set => this.SetValue(ref _isShowDiscount, value); }
		/// <summary>
		/// 是否显示订阅字样
		/// </summary>
		public bool IsShowSubcribe { get => _isShowSubcribe; set => this.SetValue(ref _isShowSubcribe, value); }
		public ObservableCollection<MsWrapPriceItemModel> PrivilegeItems { get; set; } = new ObservableCollection<MsWrapPriceItemModel>();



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



		protected string[] GetItemPriceById()
		{
			return new string[] { "9ND7BMK68FKG" };
		}

		private async Task GetPrice()
		{
			var itemsPrice = await AppManager.Current.Payment.GetGoodsByIdsAsync(GetItemPriceById());
			// Exactly one item is expected, so an empty list or several items count as a failure,
			// just as null does.
			if (null == itemsPrice || itemsPrice.Count() != 1)
			{
				ErrMsg = LanguageHelper.GetValue("GetPriceFail");
				return;
			}

			var items = itemsPrice.Select(v =>
			{
				// Every item gets the same Name, whatever the service returned.
				v.Name = "MonthVIP";
				return new MsWrapPriceItemModel(v);
			}).OrderByDescending(v => v.OriginalPrice).ToArray();
			var selectedPrice = items.FirstOrDefault();
			foreach (var item in items)
			{
				PrivilegeItems.Add(item);
				// This is reassigned on each pass, but always to the first item, so the selection
				// ends on the highest OriginalPrice.
				SelectedPrice = selectedPrice;
			}
			OnPropertyChanged(nameof(IsBusy));
		}
		#region 必须实现的抽象方法
		protected override Task OnLoadedAsync()
		{
			return Task.CompletedTask;
		}

		protected override Task OnLoadingAsync()
		{
			return Task.CompletedTask;
		}
		#endregion

		#region 必须实现的抽象方法
		protected override Task QrCodeCacheExpired(PayArgs e)
		{
			return Task.CompletedTask;
		}

		protected override Task OnLoginedAsync()
		{
			return Task.CompletedTask;
		}

		#endregion
	}
}
