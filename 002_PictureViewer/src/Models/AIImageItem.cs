/*
 * Holds one image entry for an AI edit list. Only ImageSource raises change notification through
 * SetValue; the flags, paths, name and Base64 are plain auto-properties, so set them before a view
 * binds.
 */
using Torlavex.UI.Mvvm;
using System.Windows.Media;

namespace PictureViewer.Models
{
    public class AIImageItem : UIVm
    {
        public bool IsOriginalImage { get; set; }
        public bool IsGif { get; set; }

        public string GifPath { get; set; }

        public string FileName { get; set; }

        private ImageSource _ImageSource;
        public ImageSource ImageSource
        {
            get => _ImageSource; set
            {
                this.SetValue(ref _ImageSource, value);
            }
        }

        public string Base64 { get; set; }

    }
}
