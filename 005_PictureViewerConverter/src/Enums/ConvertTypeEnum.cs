namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// 转换类型
    /// </summary>
    public enum ConvertTypeEnum
    {
        /// <summary>
        /// 图片格式转换
        /// </summary>
        FormatConversion,

        /// <summary>
        /// To PDF
        /// </summary>
        ToPdf,

        /// <summary>
        /// 图片压缩
        /// </summary>
        Compress,

        /// <summary>
        /// 图片尺寸调整
        /// </summary>
        Resize,

        /// <summary>
        /// 图片重命名
        /// </summary>
        Rename,

        /// <summary>
        /// 图片旋转
        /// </summary>
        Rotate,

        /// <summary>
        /// 水印
        /// </summary>
        Watermark,

        /// <summary>
        /// Cad转图片
        /// </summary>
        Cad2Image,

        /// <summary>
        /// 转DWG
        /// </summary>
        ToCad,

        /// <summary>
        /// 转DOCX
        /// </summary>
        ToWord,

        /// <summary>
        /// 转XLSX
        /// </summary>
        ToExcel,

        /// <summary>
        /// 翻译
        /// </summary>
        Translate
    }
}
