/*
 * A canvas that pans with a middle-button drag and zooms with the mouse wheel around the pointer,
 * through a scale-then-translate RenderTransform built in the constructor. Zoom is clamped to
 * 0.5–1.5 both in the wheel handler and when the Scale property is set. Left-button presses go to
 * each TransformLayout child to decide which one shows its adorner, and shown adorners are
 * refreshed after moves and zooms.
 */
using PictureViewer.Controls.TransformLayout;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PictureViewer.Function.PrintDesign.Controls
{
    internal class MainCanvas : Canvas
    {
        /// <summary>
        /// Only the transform is clamped, not the stored value: setting Scale to 3 draws at 1.5
        /// while Scale still reads 3.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
           DependencyProperty.Register(nameof(Scale), typeof(double), typeof(MainCanvas), new PropertyMetadata(1.0, OnScaleChanged));

        public double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }

        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MainCanvas mc)
            {
                if (e.NewValue is double scale)
                {
                    scale = Math.Max(0.5, Math.Min(scale, 1.5));
                    mc._scale.ScaleX = scale;
                    mc._scale.ScaleY = scale;
                }
            }
        }

        /// <summary>
        /// Held in parent coordinates, because the canvas's own coordinates shift with its
        /// transform and would skew the drag delta.
        /// </summary>
        private Point _lastMousePosition;
        private bool _isDragging = false;

        /// <summary>
        /// Scale comes before the translation in the group, so pan offsets are applied in unscaled
        /// parent units.
        /// </summary>
        private ScaleTransform _scale =
            new ScaleTransform(1, 1);
        private TranslateTransform _translateTransform =
            new TranslateTransform();

        public MainCanvas()
        {
            InitCanvas();
            PreviewMouseLeftButtonDown += MainCanvas_PreviewMouseLeftButtonDown;
            MouseDown += MainCanvas_MouseDown;
            MouseMove += MainCanvas_MouseMove;
            MouseUp += MainCanvas_MouseUp;
            MouseWheel += MainCanvas_MouseWheel;
        }

        /// <summary>
        /// A preview handler runs before the children handle the click; each TransformLayout shows
        /// its adorner only if the press hits it, so clicking empty canvas hides them all.
        /// </summary>
        private void MainCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is MainCanvas)
            {
                foreach (var item in ((MainCanvas)sender).Children)
                {
                    if (item is TransformLayout)
                    {
                        var curtfl = item as TransformLayout;
                        Point pt = e.GetPosition(curtfl);
                        if (VisualTreeHelper.HitTest(curtfl, pt) != null)
                        { curtfl.IsShowAdorner = true; }
                        else
                        { curtfl.IsShowAdorner = false; }
                    }

                }
            }


        }
        private void AllTransformLayoutCancel()
        {
            // ToList takes a snapshot before the adorner flags are changed.
            foreach (var item in Children.OfType<TransformLayout>().ToList())
            {
                if (item.IsShowAdorner)
                { item.IsShowAdorner = false; }
            }
        }
        private void UpdateTFLayoutAdorner()
        {
            foreach (var item in Children.OfType<TransformLayout>().ToList())
            {
                if (item.IsShowAdorner)
                { item.UpdateAdorner(); }
            }
        }


        private void InitCanvas()
        {
            TransformGroup group = new TransformGroup();
            group.Children.Add(_scale);
            group.Children.Add(_translateTransform);
            this.RenderTransform = group;
        }

        private void MainCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                Point currentPosition = e.GetPosition(this.Parent as UIElement);
                Vector delta = currentPosition - _lastMousePosition;

                // 平移：两个方向都平移，但由于 Scale 限制，效果更可控
                _translateTransform.X += delta.X;
                _translateTransform.Y += delta.Y;

                _lastMousePosition = currentPosition;
            }
            // Runs on every move, dragging or not, so shown adorners track their layouts.
            UpdateTFLayoutAdorner();
            e.Handled = true;

        }

        private void MainCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                _isDragging = false;
                // 释放鼠标并恢复光标
                this.Cursor = Cursors.Arrow;
                // Undoes the capture taken on middle-button press.
                this.ReleaseMouseCapture();
            }
        }

        private void MainCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                _isDragging = true;
                _lastMousePosition = e.GetPosition(this.Parent as UIElement);

                // 设置拖动光标
                this.Cursor = Cursors.Hand;
                // Capture keeps move and up events coming while the pointer is outside the canvas.
                this.CaptureMouse();

            }
        }

        private void MainCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // 获取鼠标位置
            Point mousePos = e.GetPosition(this.Parent as UIElement);

            // 缩放系数
            double zoom = e.Delta > 0 ? 1.1 : 1 / 1.1;

            // 应用缩放中心
            _scale.CenterX = mousePos.X;
            // The zoom centre is the pointer in parent coordinates, so the point under the mouse
            // stays put.
            _scale.CenterY = mousePos.Y;

            // From 1.0 a step up gives 1.1; from 1.45 it gives 1.595, clamped to 1.5; from 0.5 a
            // step down gives 0.4545, clamped to 0.5.
            double nscale = _scale.ScaleX * zoom;
            if (nscale > 1.5)
            { nscale = 1.5; }
            else if (nscale < 0.5)
            { nscale = 0.5; }
            _scale.ScaleX = nscale;
            _scale.ScaleY = nscale;
            // Writing Scale raises OnScaleChanged, which applies the same clamped value again and
            // keeps the property in step for bindings.
            Scale = nscale;
            UpdateTFLayoutAdorner();
        }


    }
}
