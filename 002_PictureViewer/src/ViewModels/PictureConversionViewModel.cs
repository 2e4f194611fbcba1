using Torlavex.UI.Mvvm;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// 图片转换页（PictureConversion）的视图模型；批量转换在转换窗口（005）中完成。
    /// </summary>
    public class PictureConversionViewModel : UIVm
    {
    }
}
