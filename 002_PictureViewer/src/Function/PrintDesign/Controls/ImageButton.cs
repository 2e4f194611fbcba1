/*
 * Button subclass carrying three image dependency properties for the normal, hover and pressed
 * states. It has no behaviour of its own; the images only take effect through the style and
 * template applied to the type. The DefaultStyleKey override makes WPF look up that style by
 * ImageButton rather than by Button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PictureViewer.Function.PrintDesign.Controls
{
    public class ImageButton : Button
    {
        public static readonly DependencyProperty NormalImageProperty;
        public static readonly DependencyProperty HoverImageProperty;
        public static readonly DependencyProperty PressedImageProperty;

        /// <summary>
        /// Registers the three properties with no metadata, so each stays null until set or bound.
        /// </summary>
        static ImageButton()
        {
            NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(ImageButton));
            HoverImageProperty = DependencyProperty.Register("HoverImage", typeof(ImageSource), typeof(ImageButton));
            PressedImageProperty = DependencyProperty.Register("PressedImage", typeof(ImageSource), typeof(ImageButton));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        /// <summary>
        /// CLR wrappers only forward to GetValue and SetValue; bindings and styles go through the
        /// dependency properties directly.
        /// </summary>
        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        public ImageSource PressedImage
        {
            get { return (ImageSource)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }
    }
}
