namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// Adds nothing to BaseModel; it only carries the source path.
    /// </summary>
    public class RenameModel : BaseModel
    {
        public RenameModel(string path) : base(path)
        {
        }
    }
}
