namespace PictureViewer.Enums
{
    /// <summary>
    /// 提示框的位置
    /// </summary>
    public enum ToastLocation
    {
        OwnerCenter,
    }
}
