using System.Windows.Controls;

namespace PictureViewer.EditPicture.Controls
{
    /// <summary>
    /// The text layer of the edit window, which EditLayerService captures.
    /// </summary>
    public class EditTextCanvas : Canvas
    {
    }
}
