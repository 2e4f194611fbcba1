namespace PictureViewer.Enums
{
    /// <summary>
    /// AI图片处理类型。成员名也是免费试用计数的存储键和分析事件名（AIEditViewModel）。
    /// </summary>
    public enum AIImageProcessing
    {
        /// <summary>提高清晰度</summary>
        ImageClarityEnhancement,
        /// <summary>去除水印</summary>
        AIWatermarkRemoval,
        /// <summary>高清无损放大</summary>
        LosslessImageZoom,
        /// <summary>黑白上色</summary>
        BlackAndWhiteColoring,
        /// <summary>仿照风格</summary>
        ImageRetouching,
        /// <summary>生成动图</summary>
        MinorImageAnimation,
        /// <summary>裁剪：编辑窗口的工具，不是AI处理，生成不运行它</summary>
        Cropping,
        /// <summary>添加文字：同上</summary>
        Text,
    }
}
