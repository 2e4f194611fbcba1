/*
 * Exposes view models to bindings through properties that resolve a type from the app's IoC
 * container on every get. The constructor stores itself in the static Instance and caches
 * AppManager.Current.Ioc in a static field, so a locator must be constructed before any property
 * is read. Whether a property returns the same object on each read depends on how the container
 * registers that type, not on this class.
 */
using Torlavex.AppBase;
using PictureViewer.Function.PrintDesign.ViewModel;
using PictureViewer.ViewModels;

namespace PictureViewer;

/// <summary>
/// Application view model locator.
/// </summary>
public class ViewModelLocator
{
    /// <summary>
    /// Static, so all locator instances share one container reference. It is null until the first
    /// constructor call, and reading any property before then throws NullReferenceException.
    /// </summary>
    private static AppIoc _appIoc;

    public ViewModelLocator()
    {
        // Each new locator overwrites Instance and the cached container, so both always reflect
        // the most recently constructed one.
        Instance = this;
        _appIoc = AppManager.Current.Ioc;
    }

    /// <summary>
    /// Gives code access to the locator without going through a binding; null until a locator has
    /// been constructed.
    /// </summary>
    internal static ViewModelLocator Instance { get; private set; }
    /// <summary>
    /// 获取MainWindowViewModel.
    /// </summary>
    public MainWindowViewModel MainWindow => _appIoc.Resolve<MainWindowViewModel>();

    public MoreViewModel More => _appIoc.Resolve<MoreViewModel>();

    public DefaultViewModel DefaultView => _appIoc.Resolve<DefaultViewModel>();

    public AskViewModel Ask => _appIoc.Resolve<AskViewModel>();
    public ImageFileInfoViewModel ImageFileInfo => _appIoc.Resolve<ImageFileInfoViewModel>();
    /// <summary>
    /// Bindings resolve by property name, so renaming a property such as DispalyImage or
    /// FilterAdjust breaks any binding path that uses it, with no compile error.
    /// </summary>
    public DisplayImageViewModel DispalyImage => _appIoc.Resolve<DisplayImageViewModel>();
    public EditViewModel FilterAdjust => _appIoc.Resolve<EditViewModel>();

    #region 登陆模块

    public UserInfoViewModel UserInfo => _appIoc.Resolve<UserInfoViewModel>();

    public WeChatAliPayLoginViewModel WeChatAliPayLogin => _appIoc.Resolve<WeChatAliPayLoginViewModel>();
    #endregion 

    #region 购买模块
    public VipPrivilegeBuyViewModel VipPrivilegeBuy => _appIoc.Resolve<VipPrivilegeBuyViewModel>();
    public BuyVipView2Model BuyVipViewe2 => _appIoc.Resolve<BuyVipView2Model>();
    public BuyVipViewModel BuyVipViewe => _appIoc.Resolve<BuyVipViewModel>();
    #endregion 

    #region 挽留模块
    public CloseRetentionViewModel CloseRetention => _appIoc.Resolve<CloseRetentionViewModel>();
    public UninstallRetention2Vm UninstallRetention2 => _appIoc.Resolve<UninstallRetention2Vm>();
    public CloseAppRetentionViewModel CloseAppRetention => _appIoc.Resolve<CloseAppRetentionViewModel>();
    #endregion 

    #region AI模块
    public NewBuyVipControlViewModel NewBuyVip => _appIoc.Resolve<NewBuyVipControlViewModel>();
    public PictureConversionViewModel PictureConvertersion => _appIoc.Resolve<PictureConversionViewModel>();
    public CADImageViewModel CADImage => _appIoc.Resolve<CADImageViewModel>();
    public CADPrintWindowVM CADPrint => _appIoc.Resolve<CADPrintWindowVM>();
    public AIEditViewModel AIEdit => _appIoc.Resolve<AIEditViewModel>();

    #endregion 

    #region 积分模块
    public IntegralVipVM IntegralVip => _appIoc.Resolve<IntegralVipVM>();
    #endregion

    #region 打印模块
    public AdvancedPrintingWindowViewModel AdvancedPrintingWindow => _appIoc.Resolve<AdvancedPrintingWindowViewModel>();
    public LatestBuyVipWindowViewModel LatestBuyVipWindowViewModel => _appIoc.Resolve<LatestBuyVipWindowViewModel>();
    public PrintDesignViewModel PrintDesignViewModel => _appIoc.Resolve<PrintDesignViewModel>();
    #endregion


    #region 微软模块

    public MicrosoftVipViewModel MicrosoftVip => _appIoc.Resolve<MicrosoftVipViewModel>();
    public MSCloseSubscriptionViewModel MSCloseSubscriptionViewModel => _appIoc.Resolve<MSCloseSubscriptionViewModel>();

    #endregion
}
