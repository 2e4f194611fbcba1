/*
 * A picture to resize. Its pixel size is read from the file once, and the target size starts equal
 * to it, so an untouched task keeps the picture's own size.
 */
using PictureViewer.Converter.Helper;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// Picture to resize: its pixel size and the target size, which starts at the pixel size.
    /// </summary>
    public class ResizeModel : BaseModel
    {
        private int _afterModificationWidth;
        private int _afterModificationHeight;

        public ResizeModel(string path) : base(path)
        {
            // Item1 is taken as the width and Item2 as the height, e.g. (1920, 1080).
            var size = GetImageInfoHelper.GetImageSize(path);
            Width = size.Item1;
            Height = size.Item2;
            // The target setters raise change notifications, so bound boxes show the starting
            // size.
            AfterModificationWidth = Width;
            AfterModificationHeight = Height;
        }

        public int Width { get; }

        public int Height { get; }

        public int AfterModificationWidth
        {
            get => _afterModificationWidth;
            set { _afterModificationWidth = value; RaisePropertyChanged(); }
        }

        public int AfterModificationHeight
        {
            get => _afterModificationHeight;
            set { _afterModificationHeight = value; RaisePropertyChanged(); }
        }
    }
}
