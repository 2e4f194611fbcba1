namespace PictureViewer.Enums
{
    /// <summary>
    /// 识别结果的导出格式
    /// </summary>
    public enum OcrExportType
    {
        Word,
        TXT,
    }
}
