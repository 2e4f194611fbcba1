namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// 图片合并方向
    /// </summary>
    public enum ImageMergeOrientationEnum
    {
        /// <summary>
        /// 水平右侧新增
        /// </summary>
        Horizontal,

        /// <summary>
        /// 垂直下方新增
        /// </summary>
        Vertical
    }
}
