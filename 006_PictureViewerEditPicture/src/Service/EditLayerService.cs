/*
 * Singleton that holds the edit view's draw, text and crop layers and turns them into images. The
 * layers are assigned elsewhere before use. The snapshot methods render a layer at its set Width
 * and Height, and ClearForGC drops all three references.
 */
using PictureViewer.EditPicture.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PictureViewer.EditPicture.Service
{
    public class EditLayerService
    {
        internal FrameworkElement DrawLayer { get; set; }
        internal FrameworkElement TextLayer { get; set; }

        internal FrameworkElement CropLayer { get; set; }

        public static EditLayerService Instance { get; private set; }

        static EditLayerService()
        {
            Instance = new EditLayerService();
        }
    
        public BitmapSource TextLayerImageSource()
        {
            // Focus is cleared first so that a text box being typed in is rendered without
            // keyboard focus.
            System.Windows.Input.Keyboard.ClearFocus();
            return ControlToImage(TextLayer);
        }

        /// <summary>
        /// Drops the text boxes once they are burned into the picture.
        /// </summary>
        public void ClearTextLayer()
        {
            ((Panel)TextLayer).Children.Clear();
        }

        /// <summary>
        /// The rectangle dragged on the crop layer, in the layer's units.
        /// </summary>
        public Rect CropLayerSelection()
        {
            // CropLayer must be a ScreenshotControlPanel, or this cast throws
            // InvalidCastException.
            return ((ScreenshotControlPanel)CropLayer).Selection;
        }

     


        public BitmapSource DrawLayerImageSource()
        {
            return ControlToImage(DrawLayer);
        }

        /// <summary>
        /// After this, each snapshot or selection method fails on a null layer until the layers are
        /// assigned again.
        /// </summary>
        public void ClearForGC()
        {
            DrawLayer = null;
            TextLayer = null;
            CropLayer = null;
        }
        private BitmapSource ControlToImage(FrameworkElement control)
        {
            // At 96 DPI one device-independent unit is one pixel, so a layer 800 wide and 600 high
            // gives an 800 by 600 Pbgra32 bitmap. The int cast truncates any fractional size.
            var b = new RenderTargetBitmap((int)control.Width, (int)control.Height, 96, 96, PixelFormats.Pbgra32);
            b.Render(control);
            return b;
        }
    }
}
