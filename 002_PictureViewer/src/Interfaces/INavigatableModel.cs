namespace PictureViewer.Interfaces
{
    /// <summary>
    /// 页面的 DataContext 在导航到该页面时收到参数
    /// </summary>
    public interface INavigatableModel
    {
        void OnNavigated(object param);
    }
}
