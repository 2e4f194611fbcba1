using System;
using System.Windows;

namespace PictureViewer.Tool
{
    /// <summary>
    /// The files dropped on an element.
    /// </summary>
    public class DropDownEventArgs : EventArgs
    {
        public DropDownEventArgs(string[] files)
        {
            Files = files;
        }

        public string[] Files { get; }
    }

    /// <summary>
    /// Hands the files dropped on an element of the window to a handler.
    /// </summary>
    public class DropDownFileIgnoreAdminHelper<TWindow> where TWindow : Window
    {
        public DropDownFileIgnoreAdminHelper(TWindow window)
        {
        }

        public void AddDropDownFileHandler(UIElement element, EventHandler<DropDownEventArgs> handler)
        {
            element.AllowDrop = true;
            element.Drop += (sender, e) =>
            {
                if (e.Data.GetData(DataFormats.FileDrop) is string[] files && files.Length > 0)
                {
                    handler(sender, new DropDownEventArgs(files));
                }
            };
        }
    }
}
