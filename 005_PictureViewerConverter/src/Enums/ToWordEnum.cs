namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// 转Word格式
    /// </summary>
    public enum ToWordEnum
    {
        /// <summary>
        /// docx格式
        /// </summary>
        WORD,
        /// <summary>
        /// 纯文本格式
        /// </summary>
        TXT
    }
}
