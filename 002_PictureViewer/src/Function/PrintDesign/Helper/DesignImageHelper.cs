using PictureViewer.Controls.TransformLayout;
using System;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace PictureViewer.Function.PrintDesign.Helper
{
    /// <summary>
    /// Sizes and positions a TransformLayout inside a Canvas. "Adapt" methods fit the whole image
    /// inside the area. "Fill" methods cover the area, letting the image run past its edges. Angle
    /// 90 turns the image a quarter turn.
    /// </summary>
    public class DesignImageHelper
    {
        public static void AdaptBorderSmart(TransformLayout TFLayout, double canvasWidth, double canvasHeight, bool isSmartRotate)
        {
            // An explicit Width or Height wins. ActualWidth and ActualHeight are used only while
            // the size is unset.
            double imgWidth = double.IsNaN(TFLayout.Width) ? TFLayout.ActualWidth : TFLayout.Width; ;
            double imgHeight = double.IsNaN(TFLayout.Height) ? TFLayout.ActualHeight : TFLayout.Height;

            if (double.IsNaN(TFLayout.Width))
            {
                if (double.IsNaN(imgWidth) || double.IsNaN(imgHeight))
                {
                    return;
                }
            }

            double imgRatio = imgWidth / imgHeight;
            double canvasRatio = canvasWidth / canvasHeight;

            // if image is narrower than canvas，fit to canvas height
            if (imgRatio < canvasRatio)
            {
                // Example: image 400x300 (ratio 1.33) on a 600x800 canvas (ratio 0.75) takes the
                // width branch: 600 wide, 450 high, top (800-450)/2 = 175.
                TFLayout.Height = canvasHeight;
                TFLayout.Width = canvasHeight * imgRatio;

                Canvas.SetTop(TFLayout, 0);
                Canvas.SetLeft(TFLayout, (canvasWidth - TFLayout.Width) / 2);
                TFLayout.Angle = 0;
            }
            else
            {
                // if image is wider than canvas，fit to canvas width
                TFLayout.Width = canvasWidth;
                TFLayout.Height = canvasWidth / imgRatio;

                Canvas.SetLeft(TFLayout, 0);
                Canvas.SetTop(TFLayout, (canvasHeight - TFLayout.Height) / 2);
                TFLayout.Angle = 0;
            }

            if (!isSmartRotate)
            {
                return;
            }

            // ⬛如果图像是横向宽的，而画布是纵向长的，需要旋转
            if ((imgRatio < 1 && canvasRatio > 1) || (canvasRatio < 1 && imgRatio > 1))
            {
                // The image is rotated only when the image and canvas differ in orientation. After
                // rotation the image's height runs across the canvas, so here Height takes the
                // canvas width. Example: 400x300 on 600x800 takes the else branch: Width 800,
                // Height 600. Left and Top centre the unrotated box, so Left = (600-800)/2 = -100
                // is expected.
                if ((1 / imgRatio) > canvasRatio)
                {
                    TFLayout.Height = canvasWidth;
                    TFLayout.Width = canvasWidth * imgRatio;
                    //宽度填充了
                }
                else
                {
                    TFLayout.Width = canvasHeight;
                    TFLayout.Height = canvasHeight / imgRatio;
                    //高度填充了
                }
                Canvas.SetTop(TFLayout, (canvasHeight - TFLayout.Height) / 2);
                Canvas.SetLeft(TFLayout, (canvasWidth - TFLayout.Width) / 2);
                TFLayout.Angle = 90;
            }
        }

        /// <summary>
        /// Uses the size of the nearest Canvas ancestor and does nothing when there is none. Before
        /// layout that canvas reports a size of 0.
        /// </summary>
        public static void AdaptBorderSmart(TransformLayout TFLayout, bool isSmartRotate)
        {
            Canvas canvas = VisualHelper.FindParent<Canvas>(TFLayout);
            if (canvas == null)
            {
                return;
            }
            double width = canvas.ActualWidth;
            double height = canvas.ActualHeight;

            AdaptBorderSmart(TFLayout, width, height, isSmartRotate);
        }


        /// <summary>
        /// Fits the layout inside the paper area in the given orientation, keeping its aspect ratio.
        /// </summary>
        public static void AdaptBorderDisCard(TransformLayout TFLayout, int canvasWidth, int canvasHeight, bool isLandScape)
        {
            // The canvas dimensions are reordered by orientation whatever order they arrive in:
            // 800,600 in portrait becomes 600 wide by 800 high. Angle is never changed. Returns
            // early while Width or Height is unset.
            double imgWidth = TFLayout.Width;
            double imgHeight = TFLayout.Height;
            if (double.IsNaN(imgWidth) || double.IsNaN(imgHeight))
            {
                return;
            }

            double areaWidth;
            double areaHeight;
            if (isLandScape)//横向
            {
                areaWidth = Math.Max(canvasWidth, canvasHeight);
                areaHeight = Math.Min(canvasWidth, canvasHeight);
            }
            else // 纵向
            {
                areaHeight = Math.Max(canvasWidth, canvasHeight);
                areaWidth = Math.Min(canvasWidth, canvasHeight);
            }

            double imgRatio = imgWidth / imgHeight;
            double canvasRatio = areaWidth / areaHeight;

            // if image is narrower than canvas，fit to canvas height
            if (imgRatio < canvasRatio)
            {
                TFLayout.Height = areaHeight;
                TFLayout.Width = areaHeight * imgRatio;

                Canvas.SetTop(TFLayout, 0);
                Canvas.SetLeft(TFLayout, (areaWidth - TFLayout.Width) / 2);
            }
            else
            {
                // if image is wider than canvas，fit to canvas width
                TFLayout.Width = areaWidth;
                TFLayout.Height = areaWidth / imgRatio;

                Canvas.SetLeft(TFLayout, 0);
                Canvas.SetTop(TFLayout, (areaHeight - TFLayout.Height) / 2);
            }
        }

        /// <summary>
        /// The image size is passed in instead of read from the layout. The fit rule matches
        /// AdaptBorderDisCard, and Angle is left untouched.
        /// </summary>
        public static void AdaptBorder(TransformLayout TFLayout, double imgWidth, double imgHeight, double canvasWidth, double canvasHeight)
        {
            double imgRatio = imgWidth / imgHeight;
            double canvasRatio = canvasWidth / canvasHeight;

            // if image is narrower than canvas，fit to canvas height
            if (imgRatio < canvasRatio)
            {
                TFLayout.Height = canvasHeight;
                TFLayout.Width = canvasHeight * imgRatio;

                Canvas.SetTop(TFLayout, 0);
                Canvas.SetLeft(TFLayout, (canvasWidth - TFLayout.Width) / 2);
            }
            else
            {
                // if image is wider than canvas，fit to canvas width
                TFLayout.Width = canvasWidth;
                TFLayout.Height = canvasWidth / imgRatio;

                Canvas.SetLeft(TFLayout, 0);
                Canvas.SetTop(TFLayout, (canvasHeight - TFLayout.Height) / 2);
            }
        }

        /// <summary>
        /// Fills a paper area with a transformed image while maintaining its aspect ratio.
        /// </summary>
        /// <param name="TFLayout">The layout to resize and position based on the paper area.</param>
        /// <param name="canvasWidth">The total width of the canvas.</param>
        /// <param name="canvasHeight">The total height of the canvas.</param>
        /// <param name="isLandScape">
        /// A boolean indicating whether the layout is in landscape orientation.
        /// If true, the canvas dimensions are treated as in landscape mode, otherwise as portrait.
        /// </param>
        public static void FillPaper(TransformLayout TFLayout, int canvasWidth, int canvasHeight, bool isLandScape)
        {
            double imgWidth = TFLayout.Width;
            double imgHeight = TFLayout.Height;
            double areaWidth;
            double areaHeight;
            if (isLandScape)
            {
                areaWidth = Math.Max(canvasWidth, canvasHeight);
                areaHeight = Math.Min(canvasWidth, canvasHeight);
            }
            else
            {
                areaHeight = Math.Max(canvasWidth, canvasHeight);
                areaWidth = Math.Min(canvasWidth, canvasHeight);
            }

            double imgRatio = imgWidth / imgHeight;
            double canvasRatio = areaWidth / areaHeight;

            // if canvas is narrower than image，fit to canvas height then adapt width
            if (imgRatio >= canvasRatio)
            {
                // Cover rather than fit. Example: image 400x300 on a portrait 600x800 area becomes
                // 800 high and 1067 wide, with Left = (600-1067)/2 ≈ -233, so the sides run past
                // the paper.
                TFLayout.Height = areaHeight;
                TFLayout.Width = areaHeight * imgRatio;

                Canvas.SetTop(TFLayout, 0);
                Canvas.SetLeft(TFLayout, (areaWidth - TFLayout.Width) / 2);
            }
            else
            {
                // if image is narrower than canvas，fit to canvas width
                TFLayout.Width = areaWidth;
                TFLayout.Height = areaWidth / imgRatio;

                Canvas.SetLeft(TFLayout, 0);
                Canvas.SetTop(TFLayout, (areaHeight - TFLayout.Height) / 2);
            }
        }

        /// <summary>
        /// Same cover rule as FillPaper, but the canvas is used as given, Angle is reset, and the
        /// image is optionally turned 90 degrees to match the canvas orientation.
        /// </summary>
        public static void FillPaperSmart(TransformLayout TFLayout, double canvasWidth, double canvasHeight, bool isSmartRotate)
        {
            double imgWidth = TFLayout.Width;
            double imgHeight = TFLayout.Height;
            double imgRatio = imgWidth / imgHeight;
            double canvasRatio = canvasWidth / canvasHeight;

            // if image is wider than canvas，fit to canvas height
            if (imgRatio >= canvasRatio)
            {
                TFLayout.Height = canvasHeight;
                TFLayout.Width = canvasHeight * imgRatio;

                Canvas.SetTop(TFLayout, 0);
                Canvas.SetLeft(TFLayout, (canvasWidth - TFLayout.Width) / 2);
                TFLayout.Angle = 0;
            }
            else
            {
                // if image is narrower than canvas，fit to canvas width
                TFLayout.Width = canvasWidth;
                TFLayout.Height = canvasWidth / imgRatio;

                Canvas.SetLeft(TFLayout, 0);
                Canvas.SetTop(TFLayout, (canvasHeight - TFLayout.Height) / 2);
                TFLayout.Angle = 0;
            }

            if (!isSmartRotate)
            {
                return;
            }
            // ⬛如果图像是横向宽的，而画布是纵向长的，需要旋转
            if ((imgRatio < 1 && canvasRatio > 1) || (canvasRatio < 1 && imgRatio > 1))
            {
                if ((1 / imgRatio) > canvasRatio)
                {
                    // Rotated, Width becomes the vertical extent. Example: image 400x200 (ratio 2)
                    // on a 600x800 canvas takes the else branch: Height 600, Width 1200. The
                    // rotated footprint is 600 wide by 1200 tall, covering the canvas with 400 to
                    // spare vertically.
                    TFLayout.Width = canvasHeight;
                    TFLayout.Height = canvasHeight / imgRatio;
                    //宽度填充了
                }
                else
                {
                    TFLayout.Height = canvasWidth;
                    TFLayout.Width = canvasWidth * imgRatio;
                    //高度填充了
                }
                Canvas.SetTop(TFLayout, (canvasHeight - TFLayout.Height) / 2);
                Canvas.SetLeft(TFLayout, (canvasWidth - TFLayout.Width) / 2);
                TFLayout.Angle = 90;
            }
        }

        /// <summary>
        /// Same parent lookup as the AdaptBorderSmart overload: no Canvas ancestor means no change.
        /// </summary>
        public static void FillPaperSmart(TransformLayout TFLayout, bool isSmartRotate)
        {
            Canvas canvas = VisualHelper.FindParent<Canvas>(TFLayout);
            if (canvas == null)
            {
                return;
            }
            double width = canvas.ActualWidth;
            double height = canvas.ActualHeight;

            FillPaperSmart(TFLayout, width, height, isSmartRotate);
        }
    }
}
