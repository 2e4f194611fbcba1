using ImageMagick;
using System;
using System.Windows.Media;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// Holds an image opened from the given path as a bitmap source for the watermark view.
    /// </summary>
    public class WatermarkModel : BaseModel
    {
        private ImageSource _showImage;
        public WatermarkModel(string path) : base(path)
        {
            // Disposed when the constructor ends; only the converted bitmap source is kept.
            using var image = new MagickImage(path);
            ShowImage = image.ToBitmapSource();
            OriginalImage = ShowImage;
        }

        /// <summary>
        /// The picture as opened; the watermark preview is always drawn on it.
        /// </summary>
        public ImageSource OriginalImage { get; }


        public ImageSource ShowImage { get => _showImage; set { _showImage = value; RaisePropertyChanged(); } }
    }
}
