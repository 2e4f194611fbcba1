/*
 * Shows the front and back faces of an ID card design, with each face sized relative to the chosen
 * paper. The constructor binds the page to a PrintDesignModel, hooks Loaded, and subscribes to the
 * model's ImageUpdatded event. On the first Loaded, it scales both card grids, clips both canvases
 * to rounded rectangles, and calls IdCardInit on the model. It then refreshes FrontTF and BackTF
 * and adapts the border of whichever is visible. Later ImageUpdatded events name a side, "front"
 * or "back", as the sender, so only that face is refreshed.
 */
using PictureViewer.Controls.TransformLayout;
using PictureViewer.Function.PrintDesign.Helper;
using PictureViewer.Function.PrintDesign.Model;
using PictureViewer.Function.PrintDesign.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PictureViewer.Function.PrintDesign.Controls
{
    /// <summary>
    /// IdCardPage.xaml 的交互逻辑
    /// </summary>
    public partial class IdCardPage : UserControl
    {
        /// <summary>
        /// Typed copy of the model so the handlers can read PaperSize and call IdCardInit without
        /// casting DataContext.
        /// </summary>
        private PrintDesignModel dataContext;

        /// <summary>
        /// 是否是首次加载
        /// </summary>
        public bool IsFirstLoad { get; set; } = true;

        /// <summary>
        /// IdCardPage构造函数
        /// </summary>
        /// <param name="datacontext">PrintDesignModel</param>
        public IdCardPage(PrintDesignModel datacontext)
        {
            InitializeComponent();

            this.DataContext = datacontext;
            this.dataContext = datacontext;
            this.Loaded += IdCardPage_Loaded;

            // Removing before adding keeps this handler attached to the model at most once.
            datacontext.ImageUpdatded -= ImageUpdatedHandler;
            datacontext.ImageUpdatded += ImageUpdatedHandler;
        }

        /// <summary>
        /// 图片更新处理方法
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">EventArgs</param>
        private void ImageUpdatedHandler(object sender, EventArgs e)
        {
            // The side name arrives as the sender; a non-string, null or empty sender is ignored,
            // as is any other string.
            string side = sender as string;
            if (string.IsNullOrEmpty(side))
            {
                return;
            }
            if (side.Equals("front"))
            {
                // Forcing layout and template application first keeps the visual tree current
                // before the border is adapted.
                FrontTF.UpdateLayout();
                FrontTF.ApplyTemplate();

                if (FrontTF.Visibility == Visibility.Visible)
                {
                    DesignImageHelper.AdaptBorderSmart(FrontTF, false);
                }
            }
            else if (side.Equals("back"))
            {
                BackTF.UpdateLayout();
                BackTF.ApplyTemplate();

                if (BackTF.Visibility == Visibility.Visible)
                {
                    DesignImageHelper.AdaptBorderSmart(BackTF, false);
                }
            }
        }

        /// <summary>
        /// IdCardPage的Load事件处理方法
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">RoutedEventArgs</param>
        private void IdCardPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsFirstLoad)
            {
                bool isLandscape = dataContext.CanvasSize.Width >= dataContext.CanvasSize.Height;
                System.Drawing.Printing.PaperSize paperSize = dataContext.PaperSize;

                // PaperSize is in hundredths of an inch, so ×25.4/100 gives millimetres; A4 (827 ×
                // 1169) gives about 210.06 × 296.93 mm.
                double paperWidthMm = 25.4 * paperSize.Width / 100;
                double paperHeightMm = 25.4 * paperSize.Height / 100;
                double max = Math.Max(paperWidthMm, paperHeightMm);
                double min = Math.Min(paperWidthMm, paperHeightMm);

                // A standard 85.7 × 54 mm card is scaled so the paper's longer side maps to 600
                // px; for A4, x = 85.7·600/296.93 ≈ 173.2 and y ≈ 109.1.
                double px = 600;
                double width = 85.7;
                double height = 54;
                double x = width * px / max;
                double y = height * px / max;

                FrontGrid.Width = x;
                FrontGrid.Height = y;
                // An 8 px corner radius rounds the card, and the rectangle is 1 px smaller than
                // the grid on each axis.
                RectangleGeometry frontgeo = new RectangleGeometry
                {
                    RadiusX = 8,
                    RadiusY = 8,
                    Rect = new Rect(0, 0, x - 1, y - 1)
                };
                FrontCanvas.Clip = frontgeo;

                BackGrid.Width = x;
                BackGrid.Height = y;
                RectangleGeometry backgeo = new RectangleGeometry
                {
                    RadiusX = 8,
                    RadiusY = 8,
                    Rect = new Rect(0, 0, x - 1, y - 1)
                };
                BackCanvas.Clip = backgeo;

                // The model is initialised only after the grids are sized, and both faces are
                // refreshed afterwards.
                dataContext.IdCardInit();
                FrontTF.UpdateLayout();
                FrontTF.ApplyTemplate();

                if (FrontTF.Visibility == Visibility.Visible)
                {
                    DesignImageHelper.AdaptBorderSmart(FrontTF, false);
                }
                BackTF.UpdateLayout();
                BackTF.ApplyTemplate();

                if (BackTF.Visibility == Visibility.Visible)
                {
                    DesignImageHelper.AdaptBorderSmart(BackTF, false);
                }
                // Cleared so that later Loaded events, such as when the page is re-added to a
                // tree, do not resize or reinitialise again.
                IsFirstLoad = false;
            }
        }
    }
}
