namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// 萃图转换模式
    /// </summary>
    public enum ConversionModeEnum
    {
        /// <summary>
        /// 所有合一张
        /// </summary>
        MergeIntoOne,

        /// <summary>
        /// 一张对一张
        /// </summary>
        OneToOne
    }
}
