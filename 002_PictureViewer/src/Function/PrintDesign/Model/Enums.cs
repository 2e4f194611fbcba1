namespace PictureViewer.Function.PrintDesign.Model
{
    /// <summary>
    /// Declares no members, so an instance carries no data or behaviour.
    /// </summary>
    public class Enums
    {
        public Enums()
        {
        }
    }

    /// <summary>
    /// How a print item lays its pictures on the page.
    /// </summary>
    public enum ImageLayoutStyle
    {
        /// <summary>一页一张</summary>
        PERPAGE1,
        /// <summary>一页多张</summary>
        PERPAGE2,
        /// <summary>身份证正反面</summary>
        IDCARD,
        /// <summary>证件照</summary>
        IDPHOTO
    }
}
