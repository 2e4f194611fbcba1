using System.Windows.Controls;

namespace PictureViewer.Function.ImageEditor.Helper
{
    /// <summary>
    /// Takes back the drawing steps on a canvas, last first.
    /// </summary>
    public class UndoHelper
    {
        private readonly Canvas canvas;

        public UndoHelper(Canvas canvas)
        {
            this.canvas = canvas;
        }

        /// <summary>
        /// Removes the shape drawn last; nothing when the canvas is empty.
        /// </summary>
        public void Undo()
        {
            if (canvas.Children.Count > 0)
            {
                canvas.Children.RemoveAt(canvas.Children.Count - 1);
            }
        }
    }
}
