namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// Adds nothing to BaseModel; it only carries the source path.
    /// </summary>
    public class Cad2ImageModel : BaseModel
    {
        public Cad2ImageModel(string path) : base(path)
        {
        }
    }
}
