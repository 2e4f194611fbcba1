/*
 * Draws shapes on a canvas by mouse drag. A left press picks the style for DrawTool, creates the
 * matching shape, adds it to the canvas and captures the mouse. Each move then reshapes it from
 * the press point to the pointer. Release ends the shape and, unless ContinuousDraw is set,
 * switches the tool to None. Because each drag adds exactly one canvas child, UndoHelper removes
 * whole shapes.
 */
using PictureViewer.Function.ImageEditor.Common.Enums;
using PictureViewer.Function.ImageEditor.Drawers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PictureViewer.Function.ImageEditor.Helper
{
    /// <summary>
    /// Draws the chosen tool's shape on a canvas with the left mouse button: press at the start,
    /// drag, release at the end. Each tool takes its look from ShapeStyleHelper.
    /// </summary>
    public class Drawer
    {
        private readonly Canvas canvas;
        /// <summary>
        /// The shape being dragged, or null between drags; move and release use this to know when
        /// to ignore the mouse.
        /// </summary>
        private Shape current;
        private Point start;

        /// <summary>
        /// The tool the next drag draws with; None draws nothing.
        /// </summary>
        public OperationType DrawTool { get; set; }

        /// <summary>
        /// When false, the tool goes back to None after one shape.
        /// </summary>
        public bool ContinuousDraw { get; set; }

        public UndoHelper UndoHelper { get; }

        public Drawer(Canvas canvas)
        {
            this.canvas = canvas;
            // Works on the same canvas, so Undo removes the newest child, which is the last shape
            // drawn.
            UndoHelper = new UndoHelper(canvas);
            // Because these are hooked at construction, drawing starts as soon as DrawTool is set
            // to a tool other than None.
            canvas.MouseLeftButtonDown += Canvas_MouseLeftButtonDown;
            canvas.MouseMove += Canvas_MouseMove;
            canvas.MouseLeftButtonUp += Canvas_MouseLeftButtonUp;
        }

        /// <summary>
        /// Removes everything drawn.
        /// </summary>
        public void CleanPage()
        {
            canvas.Children.Clear();
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var style = StyleOf(DrawTool);
            // A null style, as for None, means a press does nothing and current stays null.
            if (style == null)
            {
                return;
            }
            start = e.GetPosition(canvas);
            switch (DrawTool)
            {
                case OperationType.Line:
                    current = new Line();
                    break;
                case OperationType.Rectangle:
                    current = new Rectangle { Fill = style.Background };
                    break;
                case OperationType.Ellipse:
                    current = new Ellipse { Fill = style.Background };
                    break;
                case OperationType.Arrow:
                    current = new Path();
                    break;
                case OperationType.Ink:
                    current = new Polyline { StrokeLineJoin = PenLineJoin.Round, Points = { start } };
                    break;
            }
            current.Stroke = style.Border;
            current.StrokeThickness = (double)style.BrushSize;
            canvas.Children.Add(current);
            // Places the new shape at once, with zero size for rectangles and ellipses, so it is
            // positioned before the first move.
            Update(start);
            // Capture keeps move and release events coming to the canvas while the pointer is
            // outside it, so the drag still ends.
            canvas.CaptureMouse();
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (current != null)
            {
                Update(e.GetPosition(canvas));
            }
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (current == null)
            {
                return;
            }
            current = null;
            canvas.ReleaseMouseCapture();
            if (!ContinuousDraw)
            {
                // One-shot mode: the next press draws nothing until a tool is chosen again.
                DrawTool = OperationType.None;
            }
        }

        private void Update(Point end)
        {
            switch (current)
            {
                case Line line:
                    line.X1 = start.X;
                    line.Y1 = start.Y;
                    line.X2 = end.X;
                    line.Y2 = end.Y;
                    break;
                case Polyline polyline:
                    polyline.Points.Add(end);
                    break;
                case Path path:
                    path.Data = Arrow(start, end, path.StrokeThickness);
                    break;
                default:
                    // For rectangles and ellipses, dragging from (50,40) to (20,70) gives Left 20,
                    // Top 40, Width 30 and Height 30, so a drag in any direction works.
                    Canvas.SetLeft(current, Math.Min(start.X, end.X));
                    Canvas.SetTop(current, Math.Min(start.Y, end.Y));
                    current.Width = Math.Abs(end.X - start.X);
                    current.Height = Math.Abs(end.Y - start.Y);
                    break;
            }
        }

        /// <summary>
        /// A line from start to end with two 30-degree head strokes at the end.
        /// </summary>
        private static Geometry Arrow(Point start, Point end, double thickness)
        {
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(start, false, false);
                context.LineTo(end, true, false);
                // A unit vector from the tip back along the line, lengthened to 10 + 3 ×
                // thickness; a thickness of 4 gives 22-pixel head strokes.
                Vector back = start - end;
                // Skipped for a zero-length drag, where the vector has no direction to normalize.
                if (back.Length > 0)
                {
                    back.Normalize();
                    back *= 10 + 3 * thickness;
                    var rotate = Matrix.Identity;
                    rotate.Rotate(30);
                    context.BeginFigure(end + rotate.Transform(back), false, false);
                    context.LineTo(end, true, false);
                    // A net -30 degrees after the earlier +30, so the two head strokes sit
                    // symmetrically on either side of the line.
                    rotate.Rotate(-60);
                    context.LineTo(end + rotate.Transform(back), true, false);
                }
            }
            return geometry;
        }

        /// <summary>
        /// Maps each tool to its shared style from ShapeStyleHelper; None and any other value give
        /// null.
        /// </summary>
        private static DrawerStyle StyleOf(OperationType tool)
        {
            switch (tool)
            {
                case OperationType.Line:
                    return ShapeStyleHelper.Instance.LineStyle;
                case OperationType.Rectangle:
                    return ShapeStyleHelper.Instance.RectangleStyle;
                case OperationType.Ellipse:
                    return ShapeStyleHelper.Instance.EllipseStyle;
                case OperationType.Arrow:
                    return ShapeStyleHelper.Instance.ArrowStyle;
                case OperationType.Ink:
                    return ShapeStyleHelper.Instance.InkStyle;
                default:
                    return null;
            }
        }
    }
}
