/*
 * Holds a picture's size and its translated text for translation.
 */
using System;

namespace PictureViewer.Converter.Models
{
    public class TranslateModel : BaseModel
    {
        private int _height;
        private int _width;
        private string _translateContent;

        public TranslateModel(string path)
            : base(path)
        {
        }

        public int Height
        {
            get => _height;
            set
            {
                _height = value;
                RaisePropertyChanged();
            }
        }

        public int Width
        {
            get => _width;
            set
            {
                _width = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Unlike Height and Width, setting this raises no change notification, so bound views do
        /// not refresh when it changes.
        /// </summary>
        public string TranslateContent { get => _translateContent; set => _translateContent = value; }
    }
}
