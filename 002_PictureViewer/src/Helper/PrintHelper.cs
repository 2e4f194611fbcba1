/*
 * Renders a WPF element into a bitmap of a given physical size in inches at a chosen dpi, and can
 * save it as a PNG file. The element is painted through a VisualBrush into a DrawingVisual sized
 * at 96 device-independent units per inch. As a result, the bitmap's pixel size is inches times
 * dpi. UIElementToPng renders through UIElementToRenderTargetBitmap and writes the result as a
 * single PNG frame.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PictureViewer.Helper
{
    public class PrintHelper
    {
        public static void UIElementToPng(UIElement element, string fileFullPath, double imgWidth, double imgHeight, double dpi = 300d)
        {
            RenderTargetBitmap bitmap = UIElementToRenderTargetBitmap(element, imgWidth, imgHeight, dpi);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            // File.Create overwrites an existing file.
            using (FileStream stream = File.Create(fileFullPath))
            {
                encoder.Save(stream);
            }
        }

        public static RenderTargetBitmap UIElementToRenderTargetBitmap(UIElement element, double imgWidth, double imgHeight, double dpi = 300d)
        {
            // Uses the size from the element's last layout; a zero width makes the ratio infinite
            // or NaN.
            Size renderSize = element.RenderSize;
            double width = imgWidth;
            // Height follows the element's aspect ratio. A 400x300 element at width 8 gives 6,
            // drawn as 768x576 DIPs, which is 2400x1800 pixels; the rest of the bitmap stays
            // blank.
            double height = width * (renderSize.Height / renderSize.Width);
            Rect rect = new Rect(new Size(width * 96d, height * 96d));
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(new VisualBrush(element), null, rect);
            }
            // The (int) cast truncates, so 8.3 inches at 96 dpi gives 796 pixels rather than
            // 796.8.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)(imgWidth * dpi), (int)(imgHeight * dpi), dpi, dpi, PixelFormats.Default);
            bitmap.Render(visual);
            return bitmap;
        }
    }
}
