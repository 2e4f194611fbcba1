// Stand-in for the maker's shared models (Torlavex.Models.App, Torlavex.AppPlugs.Models): the enums
// carry the members the program names.
namespace Torlavex.Models.App
{
    public enum PublishPlatform
    {
        GW_WEB,
        Win32, MsStore, AppleStore, CdnPlus,
        DeliCcwinIo, HaocAppssoCom, Xiazaiba, Appinn, KkSandbox, Appstorm, RuanJianJiaoChenG, TapTap, Goswin,
        PictureViewer, PictureViewer_Microsoft, TorlaVexApp, TorlaVexFileExplorer, Torlavex3D, TorlavexQ, TorlavexKeyboardmaster,
        AudioPalyer, NotepadPlus, Game, D2pdf, DbTable, KnowCloud, PlainpicMusic,
        PdfConverter, VideoPlayer, ScreenRecorder, Compress, Office, Browser, InputMethod, Translator, Calendar, Cleaner,
        Wallpaper, Notes, Capture, Cad, Ocr, Mindmap, Desktop, Disk, Mail, Recovery, Driver, Clipboard,
        Android, WinCommon, ARM, WinCommonStore, ARMStore, macOS, HMAndroidStore, DS文件服务器版, DS企业定制客户端, corel, eds, evolve, mulmedia,
        BZ, BDSEM, QH360SEM, YSG, YS2345, YS2345A, Inner, Tencent, Galvorio, Peldevio, Onlinedown,
        EvritraIntermodal, Fenvitor360, FenvitorIntermodal, FenvitorAlliances, LenovoIntermodal, Qihu360, QihuAlliances, QihuIntermodal,
        Windows, WindowsAutoPlug,
    }

    public enum VipType
    {
        None,
        Month,
        Year,
        Permanent,
        MemberMonths = Month,
        MemberForYear = Year,
        MemberForever = Permanent,
    }

    public enum PayType
    {
        AliPay,
        PcWxQrcode,
        Lpay,
        Microsoft,
    }

    public enum PayState
    {
        UnPay,
        Payed,
    }

    public enum LoginState
    {
        LogOut,
        LogIn,
        LoginSuccess,
        Refresh,
    }

    public class UserFunctionItem
    {
        public string FunctionId { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
    }

    /// <summary>A signed-in user. Nobody is signed in unless a test sets one.</summary>
    public class User
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsVip { get; set; }
        public bool IsPermanentVip { get; set; }
        public System.DateTime? VipExpiredTime { get; set; }
        public System.Collections.Generic.List<UserFunctionItem> Functions { get; set; } = new System.Collections.Generic.List<UserFunctionItem>();
    }
}

namespace Torlavex.AppPlugs.Models
{
    public enum WindowOpenType
    {
        Startup,
        Closed,
    }
}
