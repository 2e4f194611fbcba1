/*
 * Wraps content so it can be turned about its centre and framed. Setting Angle builds a new
 * RotateTransform and then redraws the frame. Setting IsShowAdorner adds or removes one
 * SelectionAdorner on the nearest adorner layer, and the adorner field keeps it so that it can be
 * removed later.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace PictureViewer.Controls.TransformLayout
{
    /// <summary>
    /// A content control (the print pages put a picture in it) turned by Angle about its centre.
    /// IsShowAdorner draws a selection frame around it.
    /// </summary>
    public class TransformLayout : ContentControl
    {
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register(nameof(Angle), typeof(double), typeof(TransformLayout),
                new PropertyMetadata(0.0, OnAngleChanged));

        public static readonly DependencyProperty IsShowAdornerProperty =
            DependencyProperty.Register(nameof(IsShowAdorner), typeof(bool), typeof(TransformLayout),
                new PropertyMetadata(false, OnIsShowAdornerChanged));

        /// <summary>
        /// The frame while one is shown, otherwise null; the null checks keep at most one frame on
        /// the layer.
        /// </summary>
        private SelectionAdorner adorner;

        public TransformLayout()
        {
            // The centre origin makes every rotation turn about the middle, not the top-left
            // corner.
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = new RotateTransform(0);
        }

        public double Angle
        {
            get => (double)GetValue(AngleProperty);
            set => SetValue(AngleProperty, value);
        }

        public bool IsShowAdorner
        {
            get => (bool)GetValue(IsShowAdornerProperty);
            set => SetValue(IsShowAdornerProperty, value);
        }

        /// <summary>
        /// Redraws the frame after the layout moved, turned or was scaled.
        /// </summary>
        public void UpdateAdorner()
        {
            // Re-renders the frame, then has the adorner layer re-measure its adorners for this
            // element.
            adorner?.InvalidateVisual();
            AdornerLayer.GetAdornerLayer(this)?.Update(this);
        }

        private static void OnAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layout = (TransformLayout)d;
            // A new transform is made on each change; for example, Angle 90 turns the content a
            // quarter turn clockwise.
            layout.RenderTransform = new RotateTransform((double)e.NewValue);
            layout.UpdateAdorner();
        }

        private static void OnIsShowAdornerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layout = (TransformLayout)d;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(layout);
            // No adorner layer is found until the element sits under one, for example before it is
            // loaded; the change is then dropped and only takes effect when the value changes
            // again.
            if (layer == null)
            {
                return;
            }
            if ((bool)e.NewValue && layout.adorner == null)
            {
                layout.adorner = new SelectionAdorner(layout);
                layer.Add(layout.adorner);
            }
            else if (!(bool)e.NewValue && layout.adorner != null)
            {
                layer.Remove(layout.adorner);
                layout.adorner = null;
            }
        }

        private class SelectionAdorner : Adorner
        {
            public SelectionAdorner(UIElement adornedElement) : base(adornedElement)
            {
                // Clicks pass through the frame to the content beneath.
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                // A 1-pixel dashed line, 4 on and 2 off, drawn around the element's own render
                // size.
                Pen pen = new Pen(Brushes.DodgerBlue, 1) { DashStyle = new DashStyle(new double[] { 4, 2 }, 0) };
                drawingContext.DrawRectangle(null, pen, new Rect(AdornedElement.RenderSize));
            }
        }
    }
}
