namespace PictureViewer.Interfaces
{
    /// <summary>
    /// 页面的 DataContext 接收拖入窗口的文件
    /// </summary>
    public interface IDragViewModel
    {
        void LoadDragFile(string filePath);
    }
}
