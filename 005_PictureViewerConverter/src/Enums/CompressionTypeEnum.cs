namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// Compression modes: smaller file first or better quality first.
    /// </summary>
    public enum CompressionTypeEnum
    {
        /// <summary>
        /// 体积优先
        /// </summary>
        SizePriority,

        /// <summary>
        /// 质量优先
        /// </summary>
        QualityPriority
    }
}
