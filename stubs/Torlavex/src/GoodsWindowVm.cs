// Stand-in for the maker's goods (purchase) window view models (Torlavex.AppBase.GoodsWindowVmBase,
// GoodsWindowVm): the members the program's VIP view models override and use.
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Torlavex.Models.App;
using Torlavex.UI.Mvvm;

namespace Torlavex.AppBase
{
    public abstract class GoodsWindowVmBase : UIVm
    {
        /// <summary>Set by PaymentManager.OpenCustomGoodsWindow (or by the view's Loaded command).</summary>
        public Window Window { get; set; }

        public virtual string WindowName => GetType().Name;

        public virtual string Version => AppManager.Current.AppInfo.Version;

        public virtual bool CanOpen => true;

        /// <summary>Called when the window has loaded.</summary>
        public virtual Task LoadedAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>Called when the window has closed.</summary>
        public virtual void Unloaded()
        {
        }
    }

    /// <summary>Goods list, selected goods and a QR order for it.</summary>
    public abstract class GoodsWindowVm : GoodsWindowVmBase
    {
        private bool _isGoodsLoading;
        private bool _isQrcodeLoading;
        private bool _qrcodeError;
        private ImageSource _qrcodeImage;
        private GoodsInfo _selectedGoods;
        private PayTypeInfo _selectedPayTypeInfo;

        public ObservableCollection<GoodsInfo> GoodsCollection { get; } = new ObservableCollection<GoodsInfo>();

        public ObservableCollection<PayTypeInfo> PayTypeInfos { get; } = new ObservableCollection<PayTypeInfo>(AppManager.Current.Payment.GetAllPayTypes());

        public bool IsGoodsLoading { get => _isGoodsLoading; set => SetValue(ref _isGoodsLoading, value); }

        public bool IsQrcodeLoading { get => _isQrcodeLoading; set => SetValue(ref _isQrcodeLoading, value); }

        public bool QrcodeError { get => _qrcodeError; set => SetValue(ref _qrcodeError, value); }

        public ImageSource QrcodeImage { get => _qrcodeImage; set => SetValue(ref _qrcodeImage, value); }

        /// <summary>Payment is by QR code.</summary>
        public virtual bool IsQrcodePayMode => true;

        public GoodsInfo SelectedGoods
        {
            get => _selectedGoods;
            set
            {
                if (SetValue(ref _selectedGoods, value))
                {
                    _ = LoadQrcodeAsync();
                }
            }
        }

        public PayTypeInfo SelectedPayTypeInfo
        {
            get => _selectedPayTypeInfo ?? (_selectedPayTypeInfo = PayTypeInfos.FirstOrDefault());
            set
            {
                if (SetValue(ref _selectedPayTypeInfo, value))
                {
                    _ = LoadQrcodeAsync();
                }
            }
        }

        public PayTypeInfo GetPayTypeInfo()
        {
            return SelectedPayTypeInfo;
        }

        public void SelectGoods(GoodsInfo goods)
        {
            SelectedGoods = goods;
        }

        /// <summary>Loads the goods (selecting one loads its QR order); login changes reload the QR order.</summary>
        public override async Task LoadedAsync()
        {
            AppManager.Current.Account.LoginStateChanged -= Account_LoginStateChanged;
            AppManager.Current.Account.LoginStateChanged += Account_LoginStateChanged;
            await LoadGoodsAsync();
        }

        public override void Unloaded()
        {
            AppManager.Current.Account.LoginStateChanged -= Account_LoginStateChanged;
        }

        private async void Account_LoginStateChanged(object sender, System.EventArgs e)
        {
            await LoadQrcodeAsync();
        }

        protected virtual async Task LoadGoodsAsync()
        {
            IsGoodsLoading = true;
            try
            {
                GoodsCollection.Clear();
                foreach (var goods in await AppManager.Current.Payment.GetGoodsAsync())
                {
                    GoodsCollection.Add(goods);
                }
                SelectedGoods = GoodsCollection.FirstOrDefault();
            }
            finally
            {
                IsGoodsLoading = false;
            }
        }

        protected virtual async Task LoadQrcodeAsync()
        {
            if (!AppManager.Current.Account.IsLogin || SelectedGoods == null)
            {
                return;
            }
            IsQrcodeLoading = true;
            QrcodeError = false;
            try
            {
                var qrcode = await AppManager.Current.Payment.CreateQrcodeOrderAsync(new OrderInfo
                {
                    GoodsId = SelectedGoods.Id,
                    PayType = GetPayTypeInfo()?.PayType ?? default(PayType),
                    Price = SelectedGoods.Price,
                }, Window);
                QrcodeImage = qrcode.QrcodeImage;
            }
            catch
            {
                QrcodeImage = null;
                QrcodeError = true;
            }
            IsQrcodeLoading = false;
        }

        /// <summary>Placeholder goods while none could be loaded.</summary>
        protected virtual void ShowDemoGoods()
        {
        }
    }
}
