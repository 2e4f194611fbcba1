namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// 保存位置
    /// </summary>
    public enum SaveFolderEnum
    {
        /// <summary>
        /// 自定义
        /// </summary>
        Custom,
        /// <summary>
        /// 源文件夹
        /// </summary>
        SourceFile,
        /// <summary>
        /// 桌面
        /// </summary>
        Desktop
    }
}
