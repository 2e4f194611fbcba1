/*
 * A picture to compress. Its size text is read once from the file when the task is made, while the
 * size after compression is set later and announced to the view.
 */
using PictureViewer.Tool.Helper;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// Picture to shrink, with its size before and after.
    /// </summary>
    public class CompressModel : BaseModel
    {
        private string _afterCompressionSize;

        public CompressModel(string path) : base(path)
        {
            BeforeCompressionSize = FileSizeUtils.GetFileSize(path);
        }

        public string BeforeCompressionSize { get; }

        public string AfterCompressionSize
        {
            get => _afterCompressionSize;
            set { _afterCompressionSize = value; RaisePropertyChanged(); }
        }
    }
}
