using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PictureViewer.EditPicture.Controls
{
    /// <summary>
    /// The text layer of the edit window, which EditLayerService captures. A click places a text
    /// box; the window sizes the layer to the picture's pixels.
    /// </summary>
    public class EditTextCanvas : Canvas
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A click in a text box edits it.
            if (e.Source != this)
            {
                return;
            }
            // Transparent and borderless, as the edit page's text boxes, so only the glyphs are
            // captured. The size follows the picture, which the window scales down to fit.
            var textBox = new TextBox
            {
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                MinWidth = 40,
                FontSize = Math.Max(12, ActualHeight / 20)
            };
            var point = e.GetPosition(this);
            SetLeft(textBox, point.X);
            SetTop(textBox, point.Y);
            textBox.Loaded += (s, args) => textBox.Focus();
            Children.Add(textBox);
            e.Handled = true;
        }
    }
}
