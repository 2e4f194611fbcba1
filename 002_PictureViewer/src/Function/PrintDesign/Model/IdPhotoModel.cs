namespace PictureViewer.Function.PrintDesign.Model
{
    /// <summary>
    /// 证件照
    /// </summary>
    public class IdPhotoModel
    {
        /// <summary>
        /// 尺寸名称
        /// </summary>
        public string SizeName { get; set; }

        /// <summary>
        /// 高度（mm）
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 宽度 (mm)
        /// </summary>
        public double Width { get; set; }
    }

    /// <summary>
    /// Carries the same fields as IdPhotoModel plus SizeTag, a millimetre label: Width 25 and
    /// Height 35 give "25*35mm".
    /// </summary>
    public class IdPhotoStyleModel
    {

        /// <summary>
        /// 尺寸名称
        /// </summary>
        public string SizeName { get; set; }

        /// <summary>
        /// 高度（mm）
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 宽度 (mm)
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        ///  尺寸标签
        /// </summary>
        public string SizeTag { get { return $"{Width}*{Height}mm"; } }
    }
}
