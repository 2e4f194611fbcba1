/*
 * User control exposing an image and two commands, replace and delete, as bindable dependency
 * properties. The code-behind adds no logic beyond InitializeComponent. It only stores these
 * values so the host can set or bind them, and nothing here executes either command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PictureViewer.Function.PrintDesign.Controls
{
    /// <summary>
    /// ImageWithButtons.xaml 的交互逻辑
    /// </summary>
    public partial class ImageWithButtons : UserControl
    {
        public ImageWithButtons()
        {
            InitializeComponent();
        }

        // 使用 DependencyProperty 进行数据绑定
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageWithButtons), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to null, so until a command is supplied the replace action has nothing to run.
        /// </summary>
        public static readonly DependencyProperty ReplaceCommandProperty =
            DependencyProperty.Register("ReplaceCommand", typeof(ICommand), typeof(ImageWithButtons), new PropertyMetadata(null));

        /// <summary>
        /// Also null by default, and set independently of ReplaceCommand, so a host may supply
        /// either one, both or neither.
        /// </summary>
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(ImageWithButtons), new PropertyMetadata(null));
        /// <summary>
        /// 图片
        /// </summary>
        public ImageSource ImageSource
        {
            // Returns null until an image is set or bound, following the registered default.
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// 替换按钮指令
        /// </summary>
        public ICommand ReplaceCommand
        {
            get { return (ICommand)GetValue(ReplaceCommandProperty); }
            set { SetValue(ReplaceCommandProperty, value); }
        }

        /// <summary>
        /// 删除按钮指令
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
    }
}
