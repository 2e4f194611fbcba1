using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PictureViewer.PrintManager.Helpers
{
    public static class UiHelper
    {
        /// <summary>
        /// Completes once the dispatcher has done the pending layout, render and Loaded work, so
        /// the element shown last is laid out.
        /// </summary>
        public static async Task WaitForRenderAsync(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }
            await element.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Draws the element's laid-out area onto a white width x height page inside the margin,
        /// at four times screen resolution, in gray when asked.
        /// </summary>
        public static ImageSource GeneratePageContentToImgage(FrameworkElement element, double width, double height, double margin, bool isGray)
        {
            element.UpdateLayout();
            double elementWidth = element.ActualWidth > 0 ? element.ActualWidth : width;
            double elementHeight = element.ActualHeight > 0 ? element.ActualHeight : height;

            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                VisualBrush brush = new VisualBrush(element)
                {
                    Viewbox = new Rect(0, 0, elementWidth, elementHeight),
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Stretch = Stretch.Fill
                };
                context.DrawRectangle(brush, null, new Rect(margin, margin, width - 2 * margin, height - 2 * margin));
            }

            double dpi = 96 * 4;
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)(width * 4), (int)(height * 4), dpi, dpi, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            BitmapSource result = isGray ? new FormatConvertedBitmap(bitmap, PixelFormats.Gray8, null, 0) : (BitmapSource)bitmap;
            result.Freeze();
            return result;
        }
    }
}
