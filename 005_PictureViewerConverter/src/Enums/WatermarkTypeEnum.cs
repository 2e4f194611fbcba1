namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// 水印类型
    /// </summary>
    public enum WatermarkTypeEnum
    {
        /// <summary>
        /// 文字水印
        /// </summary>
        TextWatermark,
        /// <summary>
        /// 图片水印
        /// </summary>
        ImageWatermark
    }
}
