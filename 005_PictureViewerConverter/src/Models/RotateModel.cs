/*
 * Holds a picture for rotation. The constructor decodes the file with ImageMagick into a WPF
 * bitmap. Angle and the two scale factors, which both start at 1, raise change notifications when
 * they are set.
 */
using ImageMagick;
using System;
using System.Windows.Media;

namespace PictureViewer.Converter.Models
{
    public class RotateModel : BaseModel
    {
        private ImageSource _showImage;
        private int _angle;
        private int _scaleX = 1;
        private int _scaleY = 1;
        public RotateModel(string path) : base(path)
        {
            using var image = new MagickImage(path);
            ShowImage = image.ToBitmapSource();
        }

        public ImageSource ShowImage { get => _showImage; set { _showImage = value; RaisePropertyChanged(); } }
        public int Angle
        {
            get => _angle;
            set
            {
                _angle = value;
                RaisePropertyChanged();
            }
        }

        public int ScaleX { get => _scaleX; set { _scaleX = value; RaisePropertyChanged(); } }
        public int ScaleY { get => _scaleY; set { _scaleY = value; RaisePropertyChanged(); } }
    }
}
