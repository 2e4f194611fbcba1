namespace PictureViewer.Enums
{
    /// <summary>
    /// 提示框图标。MainWindowViewModel 把 Main.OpenToastAction 传来的 int 转成此枚举。
    /// </summary>
    public enum ToastIcons
    {
        None,
        Information,
        Warning,
        Error,
    }
}
