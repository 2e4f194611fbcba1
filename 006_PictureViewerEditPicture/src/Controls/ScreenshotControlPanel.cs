using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PictureViewer.EditPicture.Controls
{
    /// <summary>
    /// The crop layer of the edit window, which EditLayerService holds. Dragging on it marks the
    /// rectangle to crop to, in the layer's units (the window sizes it to the picture's pixels).
    /// </summary>
    public class ScreenshotControlPanel : Canvas
    {
        private readonly Rectangle selection = new Rectangle { Fill = new SolidColorBrush(Color.FromArgb(100, 255, 255, 255)) };

        private Point start;

        public ScreenshotControlPanel()
        {
            Children.Add(selection);
        }

        /// <summary>
        /// Before the first drag the rectangle's size is NaN.
        /// </summary>
        public Rect Selection => new Rect(GetLeft(selection), GetTop(selection), selection.Width, selection.Height);

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            start = e.GetPosition(this);
            Select(start);
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Select(e.GetPosition(this));
            }
        }

        /// <summary>
        /// A new picture size (a crop result, another picture) drops the rectangle marked before.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            selection.Width = selection.Height = 0;
        }

        private void Select(Point end)
        {
            // Min and Abs let the drag go in any direction.
            SetLeft(selection, Math.Min(start.X, end.X));
            SetTop(selection, Math.Min(start.Y, end.Y));
            selection.Width = Math.Abs(end.X - start.X);
            selection.Height = Math.Abs(end.Y - start.Y);
        }
    }
}
