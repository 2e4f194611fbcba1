/*
 * Computes the top-left corners of a grid of equal cells laid row by row inside a canvas, leaving
 * outerMargin on every edge and padding between cells.
 */
using System.Collections.Generic;
using System.Drawing;

namespace PictureViewer.Function.PrintDesign.Helper
{
    public class ArrangeHelper
    {
        ///<summary> 排列图片
        /// //在将闭合的矩形区域，准备铺设imgWidth * imgHeight的单元
        /// 返回每个 Rectangle 的X，Y坐标</summary>
        public static List<Point> CalculateTiledImageRects(double imgWidth, double imgHeight,
            double canvasWidth, double canvasHeight, double outerMargin, double padding)
        {
            List<Point> rect = new List<Point>();

            double unitWidthWithPadding = imgWidth + padding;
            double unitHeightWithPadding = imgHeight + padding;

            // 边缘预留
            double leftX = outerMargin;
            double topY = outerMargin;
            double rightX = canvasWidth - outerMargin;
            double bottomY = canvasHeight - outerMargin;

            double currentY = topY;

            // A cell is placed only if it fits whole. For example, 100x50 cells on a 320x200
            // canvas with margin 10 and padding 5 give x 10, 115 and y 10, 65, 120: six points. A
            // cell larger than the area gives an empty list.
            while (currentY + imgHeight <= bottomY)
            {
                double currentX = leftX;
                while (currentX + imgWidth <= rightX)
                {
                    // Coordinates are truncated to int for System.Drawing.Point.
                    rect.Add(new Point((int)currentX, (int)currentY));
                    currentX += unitWidthWithPadding;
                }
                currentY += unitHeightWithPadding;
            }

            return rect;
        }
    }
}
