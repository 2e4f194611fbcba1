/*
 * Holds a picture for text recognition: its pixel size, its PNG bytes and the recognised text,
 * each raising a change notification when set.
 */
using GalaSoft.MvvmLight;
using ImageMagick;
using PictureViewer.Converter.Helper;
using System;

namespace PictureViewer.Converter.Models
{
    public class ToWordModel : BaseModel
    {
        private int _height;
        private int _width;
        private string recognizeContent;
        private byte[] binaryData;

        public ToWordModel(string path)
            : base(path)
        {
            // The file is loaded twice, once for the size and once for the PNG bytes. Any failure
            // is swallowed, so Width and Height may stay 0 and BinaryData may stay null. If only
            // the second load fails, the size is set but the bytes are not.
            try
            {
                var size = GetImageInfoHelper.GetImageSize(path);
                Width = size.Item1;
                Height = size.Item2;
                using var image = new MagickImage(path);
                BinaryData = image.ToByteArray(MagickFormat.Png);
            }
            catch (Exception ex)
            {
            }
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

        public string RecognizeContent
        {
            get
            {
                return recognizeContent;
            }
            set { recognizeContent = value; RaisePropertyChanged(); }
        }

        public byte[] BinaryData
        {
            get
            {
                return binaryData;
            }
            set
            {
                binaryData = value;
                RaisePropertyChanged();
            }
        }
    }
}
