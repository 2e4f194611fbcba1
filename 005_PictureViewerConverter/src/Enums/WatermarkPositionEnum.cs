using System.Windows.Media.TextFormatting;

namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// 水印位置类型
    /// </summary>
    public enum WatermarkPositionEnum
    {
        /// <summary>
        /// 平铺
        /// </summary>
        Tile,
        /// <summary>
        /// 居中
        /// </summary>
        Center
    }
}
