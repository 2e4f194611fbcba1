/*
 * Holds one piece of text together with its font family, colour and size as bindable properties.
 * Each setter passes through UIVm's SetValue, so bound views pick up changes as they are made.
 */
using Torlavex.UI.Mvvm;
using System.Windows.Media;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// 文字的模型
    /// </summary>
    public class TextModel : UIVm
    {
        private string _content;
        /// <summary>
        /// The font and colour fields stay null until set, and the given instances are stored
        /// without checks.
        /// </summary>
        private FontFamily _fontFamily;
        private Brush _fontColor;
        /// <summary>
        /// There is no range check, so zero or negative sizes are stored as given.
        /// </summary>
        private int _size;

        /// <summary>
        /// 文字内容
        /// </summary>
        public string Content
        {
            get { return _content; }
            set { SetValue(ref _content, value); }
        }

        /// <summary>
        /// 字体类型
        /// </summary>
        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set { SetValue(ref _fontFamily, value); }
        }

        /// <summary>
        /// 字体颜色
        /// </summary>
        public Brush FontColor
        {
            get { return _fontColor; }
            set { SetValue(ref _fontColor, value); }
        }

        /// <summary>
        /// 字体大小
        /// </summary>
        public int Size
        {
            get { return _size; }
            set { SetValue(ref _size, value); }
        }
    }
}
