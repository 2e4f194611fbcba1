/*
 * Per-image model holding a file path, a rotation angle and a thumbnail. ImageFile and
 * ThumbnailSource raise PropertyChanged with their names written as string literals, so renaming
 * either property needs its literal changed too. Rotation is a plain auto-property and raises
 * nothing, so bound views do not see later changes to it.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media;

namespace PictureViewer.Models
{
    /// <summary>
    /// 图片数据模型
    /// </summary>
    public class ImageInfoModel : ViewModelBase
    {
        private string _imageFile;

        private ImageSource _thumbnailSource;

        /// <summary>

        /// 文件路径

        /// </summary>

        public string ImageFile
        {
            get { return _imageFile; }

            set

            {
                _imageFile = value;

                RaisePropertyChanged("ImageFile");
            }
        }



        /// <summary>

        /// 旋转角度

        /// </summary>

        public double Rotation
        {
            get;
            set;
        }

        /// <summary>

        /// 图片缩略图

        /// </summary>

        public ImageSource ThumbnailSource
        {
            get { return _thumbnailSource; }

            set

            {
                _thumbnailSource = value;

                RaisePropertyChanged("ThumbnailSource");
            }
        }
}
}
