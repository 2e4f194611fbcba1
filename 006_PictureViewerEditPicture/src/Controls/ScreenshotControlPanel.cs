using System.Windows.Controls;

namespace PictureViewer.EditPicture.Controls
{
    /// <summary>
    /// The crop layer of the edit window, which EditLayerService holds.
    /// </summary>
    public class ScreenshotControlPanel : Canvas
    {
    }
}
