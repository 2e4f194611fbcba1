using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PictureViewer.Controls
{
    /// <summary>
    /// 图片查看控件：显示 Source，滚轮缩放。
    /// </summary>
    public partial class CustomImageViewer : UserControl
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(ImageSource), typeof(CustomImageViewer), new PropertyMetadata(null));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public CustomImageViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 向上滚动放大，向下缩小（0.1 到 10 倍）。
        /// </summary>
        public void MouseWheelMove(MouseWheelEventArgs e)
        {
            var factor = e.Delta > 0 ? 1.1 : 1 / 1.1;
            var value = Math.Max(0.1, Math.Min(10, scale.ScaleX * factor));
            scale.ScaleX = value;
            scale.ScaleY = value;
        }
    }
}
