using System.Diagnostics;

namespace PictureViewer.Controls
{
    /// <summary>
    /// Opens a link (web address or mailto:) with the system's default handler.
    /// </summary>
    public class LinkService
    {
        public void Link(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
