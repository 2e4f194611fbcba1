using System.ComponentModel;

namespace PictureViewer.Converter.Enums
{
    /// <summary>
    /// 图片合并方向
    /// </summary>
    public enum ImageMergeOrientationEnum
    {
        /// <summary>
        /// None is the default (0), so an unset field means no merging; Description text is for
        /// display.
        /// </summary>
        [Description("不合成")]
        None,

        /// <summary>
        /// 水平右侧新增
        /// </summary>
        [Description("横向")]
        Horizontal,

        /// <summary>
        /// 垂直下方新增
        /// </summary>
        [Description("纵向")]
        Vertical
    }
}
