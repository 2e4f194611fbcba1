// Stand-in for the maker's billing service (Torlavex.AppBase.Pay.PaymentManager, its models and the
// Lenovo pay registration): plain. Goods come from the goods config the program sets; a QR order
// gets its own number and a QR image of it, and stays unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;

namespace Torlavex.AppBase
{
    public class GoodsInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string OrgName { get; set; }
        public string Desc1 { get; set; }
        public string Desc2 { get; set; }
        public string Desc3 { get; set; }
        public string Unit { get; set; }
        public decimal Price { get; set; }
        public decimal OrgPrice { get; set; }
        public VipType VipType { get; set; }
        public int GoodsType { get; set; }
        public int BuyCount { get; set; }
        public string FunctionId { get; set; }
        public bool Recommended { get; set; }
    }

    /// <summary>The goods of one config resource, for the platforms it lists (none: every platform).</summary>
    public class GoodsConfigItem
    {
        public PublishPlatform[] Platforms { get; set; } = new PublishPlatform[0];
        public GoodsInfo[] GoodsDataCollection { get; set; } = new GoodsInfo[0];
    }

    public class OrderInfo
    {
        public string GoodsId { get; set; }
        public PayType PayType { get; set; }
        public decimal Price { get; set; }
        public int GoodsType { get; set; }
        public int BuyCount { get; set; }
        public string FunctionId { get; set; }
        public string Source { get; set; }
        /// <summary>The order number (OutTradeNo) this order refers to.</summary>
        public string RefOrderId { get; set; }
    }

    public class PayTypeInfo
    {
        public PayType PayType { get; set; }
        public string Name { get; set; }
    }

    public class QrcodeModel
    {
        public string OutTradeNo { get; set; }
        public OrderInfo OrderInfo { get; set; }
        public string QrcodeContent { get; set; }
        /// <summary>The QR code as PNG bytes.</summary>
        public byte[] QrcodePng { get; set; }

        /// <summary>The QR code as a WPF image, built when read.</summary>
        public System.Windows.Media.ImageSource QrcodeImage
        {
            get
            {
                if (QrcodePng == null)
                {
                    return null;
                }
                var image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(QrcodePng);
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }

    public class PayArgs : EventArgs
    {
        public PayState PayState { get; set; }
        public OrderInfo OrderInfo { get; set; }
        public GoodsInfo GoodsInfo { get; set; }
    }

    public class GoodsWindowClosedEventArgs : EventArgs
    {
        // Kept as object so the class loads where WPF is missing (tests under Mono).
        private readonly object _window;

        public GoodsWindowClosedEventArgs(Window window, bool paySuccess)
        {
            _window = window;
            PaySuccess = paySuccess;
        }

        public Window Window => (Window)_window;

        public bool PaySuccess { get; }
    }
}

namespace Torlavex.AppBase.Pay
{
    public class PaymentManager
    {
        private readonly object _lock = new object();
        private GoodsConfigItem[] _goodsConfig = new GoodsConfigItem[0];
        private readonly Dictionary<string, QrcodeModel> _orders = new Dictionary<string, QrcodeModel>();
        private bool _autoQuery;

        public TimeSpan AutoQueryQrcodePayStateExpiredTime { get; set; } = TimeSpan.FromMinutes(30);

        /// <summary>Raised when an unpaid QR order is older than AutoQueryQrcodePayStateExpiredTime.</summary>
        public event EventHandler<PayArgs> AutoQueryQrcodePayStateExpired;

        public event EventHandler<PayArgs> PayEvent;

        public event EventHandler<GoodsWindowClosedEventArgs> GoodsWindowClosed;

        public void SetGoodsConfig(GoodsConfigItem[] goodsConfig)
        {
            _goodsConfig = goodsConfig ?? new GoodsConfigItem[0];
        }

        /// <summary>The configured goods for the app's platform.</summary>
        public Task<GoodsInfo[]> GetGoodsAsync()
        {
            var platform = AppManager.Current.AppInfo.Platform;
            var goods = _goodsConfig
                .Where(c => c.Platforms == null || c.Platforms.Length == 0 || c.Platforms.Contains(platform))
                .SelectMany(c => c.GoodsDataCollection ?? new GoodsInfo[0])
                .ToArray();
            return Task.FromResult(goods);
        }

        /// <summary>The configured goods with these ids, in the order asked.</summary>
        public Task<GoodsInfo[]> GetGoodsByIdsAsync(params string[] ids)
        {
            var all = _goodsConfig.SelectMany(c => c.GoodsDataCollection ?? new GoodsInfo[0]).ToArray();
            var goods = ids.Select(id => all.FirstOrDefault(g => g.Id == id)).Where(g => g != null).ToArray();
            return Task.FromResult(goods);
        }

        public List<PayTypeInfo> GetAllPayTypes()
        {
            return new List<PayTypeInfo>
            {
                new PayTypeInfo { PayType = PayType.PcWxQrcode, Name = "WeChat" },
                new PayTypeInfo { PayType = PayType.AliPay, Name = "Alipay" },
            };
        }

        /// <summary>Creates an unpaid order with its own number and a QR image of it.</summary>
        public Task<QrcodeModel> CreateQrcodeOrderAsync(OrderInfo order, object owner = null)
        {
            var outTradeNo = DateTime.Now.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 8);
            var content = $"order:{outTradeNo};goods:{order?.GoodsId};pay:{order?.PayType}";
            var model = new QrcodeModel
            {
                OutTradeNo = outTradeNo,
                OrderInfo = order,
                QrcodeContent = content,
                QrcodePng = QrcodePng(content),
            };
            lock (_lock)
            {
                _orders[outTradeNo] = model;
            }
            return Task.FromResult(model);
        }

        private static byte[] QrcodePng(string content)
        {
            using (var generator = new QRCoder.QRCodeGenerator())
            using (var data = generator.CreateQrCode(content, QRCoder.QRCodeGenerator.ECCLevel.Q))
            {
                return new QRCoder.PngByteQRCode(data).GetGraphic(10);
            }
        }

        /// <summary>No pay window is reachable: nothing is paid.</summary>
        public Task<bool> OpenPayWindowAsync(OrderInfo order, object owner = null)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Starts watching the QR orders: an order is never reported paid; an order older than
        /// AutoQueryQrcodePayStateExpiredTime raises AutoQueryQrcodePayStateExpired once.
        /// </summary>
        public void AutoQueryQrcodePayState()
        {
            if (_autoQuery)
            {
                return;
            }
            _autoQuery = true;
            Task.Run(async () =>
            {
                var created = new Dictionary<string, DateTime>();
                while (true)
                {
                    await Task.Delay(TimeSpan.FromSeconds(5));
                    QrcodeModel[] orders;
                    lock (_lock)
                    {
                        orders = _orders.Values.ToArray();
                    }
                    foreach (var order in orders)
                    {
                        if (!created.ContainsKey(order.OutTradeNo))
                        {
                            created[order.OutTradeNo] = DateTime.Now;
                        }
                        else if (DateTime.Now - created[order.OutTradeNo] > AutoQueryQrcodePayStateExpiredTime)
                        {
                            lock (_lock)
                            {
                                _orders.Remove(order.OutTradeNo);
                            }
                            AutoQueryQrcodePayStateExpired?.Invoke(this, new PayArgs
                            {
                                PayState = PayState.UnPay,
                                OrderInfo = new OrderInfo { GoodsId = order.OrderInfo?.GoodsId, PayType = order.OrderInfo?.PayType ?? default, RefOrderId = order.OutTradeNo },
                            });
                        }
                    }
                }
            });
        }

        /// <summary>The goods windows registered by RegisterGoodsWindow.</summary>
        internal List<Type> GoodsWindowTypes { get; } = new List<Type>();

        public bool IsDefaultGoodsWindow(Type windowType)
        {
            return GoodsWindowTypes.Contains(windowType);
        }

        internal void OnGoodsWindowClosed(GoodsWindowClosedEventArgs e)
        {
            GoodsWindowClosed?.Invoke(this, e);
        }
    }

    public class LenovoPayConfig
    {
        public long AppId { get; set; }
        public long MchId { get; set; }
        public string Key { get; set; }
    }

    /// <summary>The Lenovo pay channels are registered; no order is paid through them.</summary>
    public static class LenovoPayEx
    {
        public static void RegisterLenovoPay(PaymentManager payment, LenovoPayConfig config)
        {
        }
    }

    public static class LenovoQrcodePayV1Ex
    {
        public static void RegisterLenovoQrcodePayV1(PaymentManager payment, LenovoPayConfig config)
        {
        }
    }
}

namespace Torlavex.AppBase
{
    using Torlavex.AppBase.Pay;

    /// <summary>
    /// The PaymentManager members that take WPF types, kept apart so PaymentManager itself loads
    /// where WPF is missing (tests under Mono).
    /// </summary>
    public static class PaymentManagerEx
    {
        public static void RegisterGoodsWindow<TWindow, TViewModel>(this PaymentManager payment) where TWindow : Window
        {
            payment.GoodsWindowTypes.Add(typeof(TWindow));
        }

        /// <summary>
        /// Opens the program's own goods window: the window is created, its DataContext is the view
        /// model (from the IoC container), and it is shown modally. Returns whether an order was paid
        /// while it was open (false when the view model says it cannot open).
        /// </summary>
        public static bool OpenCustomGoodsWindow(this PaymentManager payment, Type windowType, Type vmType, Window owner, object param)
        {
            var vm = AppManager.Current.Ioc.Resolve(vmType);
            var goodsVm = vm as GoodsWindowVmBase;
            if (goodsVm != null && !goodsVm.CanOpen)
            {
                return false;
            }
            var window = (Window)Activator.CreateInstance(windowType);
            window.DataContext = vm;
            if (goodsVm != null)
            {
                goodsVm.Window = window;
                window.Loaded += async (s, e) => await goodsVm.LoadedAsync();
            }
            var paid = false;
            EventHandler<PayArgs> onPay = (s, e) => paid = true;
            payment.PayEvent += onPay;
            window.Closed += (s, e) =>
            {
                payment.PayEvent -= onPay;
                goodsVm?.Unloaded();
                payment.OnGoodsWindowClosed(new GoodsWindowClosedEventArgs(window, paid));
            };
            if (owner != null && owner.IsLoaded && owner.IsVisible)
            {
                window.Owner = owner;
            }
            window.ShowDialog();
            return paid;
        }
    }
}
