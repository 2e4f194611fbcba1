/*
 * Holds one drawn shape's look. The copy constructor gives a separate object with the same five
 * values, so setting a property on one style leaves the other unchanged.
 */
using PictureViewer.Function.ImageEditor.Common.Enums;
using System.Windows.Media;

namespace PictureViewer.Function.ImageEditor.Drawers
{
    /// <summary>
    /// How a drawn shape looks: outline, fill, stroke width, font size and opacity.
    /// </summary>
    public class DrawerStyle
    {
        public Brush Border { get; set; }
        public Brush Background { get; set; }
        public BrushSize BrushSize { get; set; }
        public double FontSize { get; set; }
        public double Opacity { get; set; }

        public DrawerStyle()
        {
        }

        /// <summary>
        /// The Brush objects are shared between the two styles, not cloned.
        /// </summary>
        public DrawerStyle(DrawerStyle style)
        {
            Border = style.Border;
            Background = style.Background;
            BrushSize = style.BrushSize;
            FontSize = style.FontSize;
            Opacity = style.Opacity;
        }
    }
}
