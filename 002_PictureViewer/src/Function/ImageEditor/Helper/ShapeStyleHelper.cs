/*
 * Keeps one style for each drawing tool (line, rectangle, ellipse, arrow, ink) in a single lazily
 * created instance. The constructor gives every tool a style built from the same starting values.
 * After that, each property setter first sends the incoming style's brush size to ConstStyle and
 * then stores the style through SetValue. All five setters write that one shared brush size, so
 * the style assigned last decides it.
 */
using Torlavex.UI.Mvvm;
using PictureViewer.Function.ImageEditor.Common.ConstVar;
using PictureViewer.Function.ImageEditor.Common.Enums;
using PictureViewer.Function.ImageEditor.Drawers;
using System;
using System.Windows.Media;

namespace PictureViewer.Function.ImageEditor.Helper
{
    /// <summary>
    /// 绘制形状样式变量
    /// </summary>
    public class ShapeStyleHelper : UIVm
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the instance once, even if several threads
        /// read it first at the same time.
        /// </summary>
        private static readonly Lazy<ShapeStyleHelper> _instance = new Lazy<ShapeStyleHelper>(() => new ShapeStyleHelper());
        public static ShapeStyleHelper Instance => _instance.Value;

        /// <summary>
        /// The constructor is private, so Instance is the only way to get the object.
        /// </summary>
        private ShapeStyleHelper()
        {
            // One template is the source for all five tools: a transparent fill, a red border, a
            // medium brush, font size 16 and opacity 0.2.
            var init = new DrawerStyle()
            {
                Background = new SolidColorBrush(Colors.Transparent),
                Border = new SolidColorBrush(Colors.Red),
                BrushSize = BrushSize.Mid,
                FontSize = 16,
                Opacity = 0.2,
            };
            // The fields are still null here, so each ??= always assigns. The fields are written
            // directly, so construction does not update ConstStyle's brush size.
            lineStyle ??= new(init);
            rectangleStyle ??= new(init);
            ellipseStyle ??= new(init);
            arrowStyle ??= new(init);
            inkStyle ??= new(init);
        }

        DrawerStyle lineStyle;
        /// <summary>
        /// 线条样式
        /// </summary>
        public DrawerStyle LineStyle
        {
            get => lineStyle;
            set
            {
                // The new style's brush size becomes the shared one, so value must not be null;
                // setting null throws NullReferenceException. The same holds for the other four
                // setters.
                ConstStyle.UpdateBrushSize(value.BrushSize);
                SetValue(ref lineStyle, value);
            }
        }

        DrawerStyle rectangleStyle;
        /// <summary>
        /// 矩形样式
        /// </summary>
        public DrawerStyle RectangleStyle
        {
            get => rectangleStyle;
            set
            {
                // Same order as LineStyle: the shared brush size is set first, then the style is
                // stored.
                ConstStyle.UpdateBrushSize(value.BrushSize);
                SetValue(ref rectangleStyle, value);
            }
        }

        private DrawerStyle ellipseStyle;
        /// <summary>
        /// 椭圆样式
        /// </summary>
        public DrawerStyle EllipseStyle
        {
            get => ellipseStyle;
            set
            {
                ConstStyle.UpdateBrushSize(value.BrushSize);
                SetValue(ref ellipseStyle, value);
            }
        }

        DrawerStyle arrowStyle;
        /// <summary>
        /// 箭头样式
        /// </summary>
        public DrawerStyle ArrowStyle
        {
            get => arrowStyle;
            set
            {
                ConstStyle.UpdateBrushSize(value.BrushSize);
                SetValue(ref arrowStyle, value);
            }
        }

        DrawerStyle inkStyle;
        /// <summary>
        /// 画笔样式
        /// </summary>
        public DrawerStyle InkStyle
        {
            get => inkStyle;
            set
            {
                ConstStyle.UpdateBrushSize(value.BrushSize);
                SetValue(ref inkStyle, value);
            }
        }
    }
}
