namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// Adds nothing to BaseModel; it only carries the source path.
    /// </summary>
    public class FormatConversionModel : BaseModel
    {
        public FormatConversionModel(string path) : base(path)
        {
        }
    }
}
