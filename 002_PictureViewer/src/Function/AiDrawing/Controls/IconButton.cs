/*
 * Extends the WPF Button with two bindable DrawingImage properties, a normal one and a hover one,
 * for styles or templates to use; the class itself never switches between them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PictureViewer.Function.AiDrawing.Controls
{
    public class IconButton : Button
    {
        public DrawingImage NormalSource
        {
            get { return (DrawingImage)GetValue(NormalSourceProperty); }
            set { SetValue(NormalSourceProperty, value); }
        }
        /// <summary>
        /// A dependency property, so bindings, styles and triggers can set it; its default of null
        /// means no image until one is assigned.
        /// </summary>
        public static readonly DependencyProperty NormalSourceProperty =
            DependencyProperty.Register("NormalSource", typeof(DrawingImage), typeof(IconButton), new PropertyMetadata(null));

        public DrawingImage HoverSource
        {
            get { return (DrawingImage)GetValue(HoverSourceProperty); }
            set { SetValue(HoverSourceProperty, value); }
        }
        /// <summary>
        /// Registered like NormalSource, and also null by default.
        /// </summary>
        public static readonly DependencyProperty HoverSourceProperty =
            DependencyProperty.Register("HoverSource", typeof(DrawingImage), typeof(IconButton), new PropertyMetadata(null));
    }
}
