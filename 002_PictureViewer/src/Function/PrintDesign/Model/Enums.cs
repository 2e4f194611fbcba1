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
}
