/*
 * Control that fills its own Background with a rotated, tiled copy of a text. Five dependency
 * properties hold the text, angle, tile width, tile height and line height. All are registered
 * with AffectsRender, so changing one invalidates rendering. UpdateBrush runs both when the
 * template is applied and on every OnRender. Each run builds a fresh TextBlock inside a Border,
 * wraps it in a tiled VisualBrush and assigns that brush to Background.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PictureViewer.Function.PrintDesign.Controls.TestWaterMark
{
    public class TextWatermark : Control
    {
        public static readonly DependencyProperty TextProperty;
        public static readonly DependencyProperty RotationAngleProperty;
        public static readonly DependencyProperty HorizontalSpacingProperty;
        public static readonly DependencyProperty VerticalSpacingProperty;
        public static readonly DependencyProperty LineHeightProperty;

        static TextWatermark()
        {
            // Defaults are the text "WATERMARK", a −30° angle, a 200 × 100 tile and a 20 line
            // height.
            TextProperty = DependencyProperty.Register(
                nameof(Text), typeof(string), typeof(TextWatermark),
                new FrameworkPropertyMetadata("WATERMARK", FrameworkPropertyMetadataOptions.AffectsRender));

            RotationAngleProperty = DependencyProperty.Register(
                nameof(RotationAngle), typeof(double), typeof(TextWatermark),
                new FrameworkPropertyMetadata(-30.0, FrameworkPropertyMetadataOptions.AffectsRender));

            HorizontalSpacingProperty = DependencyProperty.Register(
                nameof(HorizontalSpacing), typeof(double), typeof(TextWatermark),
                new FrameworkPropertyMetadata(200.0, FrameworkPropertyMetadataOptions.AffectsRender));

            VerticalSpacingProperty = DependencyProperty.Register(
                nameof(VerticalSpacing), typeof(double), typeof(TextWatermark),
                new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));

            LineHeightProperty = DependencyProperty.Register(
                nameof(LineHeight), typeof(double), typeof(TextWatermark),
                new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsRender));

            // Makes WPF look for a style keyed by TextWatermark rather than falling back to
            // Control's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextWatermark),
                new FrameworkPropertyMetadata(typeof(TextWatermark)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Builds the brush once the template exists, so the background is set even before the
            // first render pass.
            UpdateBrush();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Rebuilding on every render picks up the new values after any AffectsRender property
            // changes.
            UpdateBrush();
        }

        private void UpdateBrush()
        {
            // FontSize and Foreground come from the control itself; BlockLineHeight makes each
            // line exactly LineHeight tall, so multi-line text is spaced evenly whatever the font.
            var textBlock = new TextBlock
            {
                Text = Text,
                FontSize = FontSize,
                Foreground = Foreground,
                LineHeight = LineHeight,
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight
            };

            var textBlockContainer = new Border
            {
                Background = Brushes.Transparent,
                Child = textBlock
            };

            // Absolute viewport units make each tile exactly HorizontalSpacing × VerticalSpacing
            // device-independent units, so the defaults repeat the text every 200 across and 100
            // down. Stretch.None keeps the text at its natural size, and the rotation turns the
            // whole tiled pattern.
            var visualBrush = new VisualBrush(textBlockContainer)
            {
                Stretch = Stretch.None,
                TileMode = TileMode.Tile,
                ViewportUnits = BrushMappingMode.Absolute,
                Viewport = new Rect(0, 0, HorizontalSpacing, VerticalSpacing),
                Transform = new RotateTransform(RotationAngle)
            };

            // Any Background set from outside is overwritten each time this runs.
            Background = visualBrush;
        }

        #region Dependency Properties
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double RotationAngle
        {
            get => (double)GetValue(RotationAngleProperty);
            set => SetValue(RotationAngleProperty, value);
        }

        public double HorizontalSpacing
        {
            get => (double)GetValue(HorizontalSpacingProperty);
            set => SetValue(HorizontalSpacingProperty, value);
        }

        public double VerticalSpacing
        {
            get => (double)GetValue(VerticalSpacingProperty);
            set => SetValue(VerticalSpacingProperty, value);
        }

        public double LineHeight
        {
            get => (double)GetValue(LineHeightProperty);
            set => SetValue(LineHeightProperty, value);
        }
        #endregion
    }
}
