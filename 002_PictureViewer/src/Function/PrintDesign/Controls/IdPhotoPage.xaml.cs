/*
 * Fills the page's canvas with copies of the first image, sized as an ID photo and tiled across
 * the paper. On the first Loaded it converts the paper size to millimetres, scales everything so
 * that the paper's long side spans 600 canvas units, and places one stretched image at each
 * rectangle that ArrangeHelper returns.
 */
using PictureViewer.Function.PrintDesign.Helper;
using PictureViewer.Function.PrintDesign.Model;
using System;
using System.Drawing.Printing;
using System.Windows.Controls;

namespace PictureViewer.Function.PrintDesign.Controls
{
    /// <summary>
    /// IdPhotoPage.xaml 的交互逻辑
    /// </summary>
    public partial class IdPhotoPage : UserControl
    {
        public bool IsFirstLoad { get; set; } = true;
        public IdPhotoPage(PrintDesignModel datacontext)
        {
            InitializeComponent();
            DataContext = datacontext;
            this.Loaded += IdPhotoPage_Loaded;            
        }

        private void IdPhotoPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loaded comes again each time the page is put back into the visual tree; the tiles
            // are added only once.
            if (!IsFirstLoad) return;
            IsFirstLoad = false;
            PrintDesignModel model = (PrintDesignModel)this.DataContext;

            // Orientation comes from the canvas size, not the paper; a square canvas counts as
            // landscape.
            bool isLandscape = model.CanvasSize.Width >= model.CanvasSize.Height;
            PaperSize paperSize = model.PaperSize;
            // PaperSize is in hundredths of an inch, so 25.4 * w / 100 gives millimetres; A4 at
            // 827 by 1169 gives about 210.1 by 296.9 mm.
            double paperWidth = 25.4 * paperSize.Width / 100.0;
            double paperHeight = 25.4 * paperSize.Height / 100.0;
            double maxVal = Math.Max(paperWidth, paperHeight);
            double minVal = Math.Min(paperWidth, paperHeight);
            // Millimetres per canvas unit; for A4 this is 296.9 / 600, about 0.495.
            double ratio = maxVal / 600.0;
            double valuableWidth = isLandscape ? maxVal : minVal;
            double valuableHeight = isLandscape ? minVal : maxVal;

            var idphotoStyle = model.IdPhotoStyle;
            // Photo sizes are divided by the same ratio as the paper so both are in canvas units;
            // the int cast truncates.
            int iw = (int)(idphotoStyle.Width / ratio);
            int ih = (int)(idphotoStyle.Height / ratio);
            var recs = ArrangeHelper.CalculateTiledImageRects(iw,ih, valuableWidth / ratio, valuableHeight / ratio, 6.0, 2.0);

            foreach (var item in recs)
            {
                Image image = new Image() { Source = model.FirstImage, Stretch = System.Windows.Media.Stretch.Fill, Width=iw, Height=ih };

                System.Windows.Controls.Canvas.SetLeft(image, item.X);
                System.Windows.Controls.Canvas.SetTop(image, item.Y);
                
                MainCanvas.Children.Add(image);
            }
        }
    }
}
