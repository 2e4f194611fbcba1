namespace PictureViewer.Tool
{
    /// <summary>
    /// 查看器可打开的文件扩展名（大写，带点），与 Path.GetExtension(...).ToUpper() 比较。
    /// </summary>
    public static class SetAssoicateService
    {
        /// <summary>
        /// Entries must stay uppercase with a leading dot, or comparisons against ToUpper() miss
        /// them.
        /// </summary>
        public static readonly string[] extension =
        {
            ".JPG", ".JPEG", ".JPE", ".JFIF", ".PNG", ".BMP", ".GIF", ".TIF", ".TIFF", ".ICO", ".WEBP",
            ".HEIC", ".HEIF", ".JXL", ".AVIF", ".PSD", ".SVG", ".TGA", ".DDS", ".CDR",
        };

        public static readonly string[] cadExtension = { ".DWG", ".DXF" };
    }
}
