using System.Windows.Media;
using Torlavex.UI.Mvvm;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// One page of the advanced printing window: a picture and its place on the white page, in
    /// the page's units (SetPictureControl writes them back as the user moves and sizes it).
    /// </summary>
    public class PrintImageModel : UIVm
    {
        private double pictureCanvasLeft;
        private double pictureCanvasTop;
        private double pictureWidth;
        private double pictureHeight;

        public string ImagePath { get; set; }

        public ImageSource ImageSource { get; set; }

        public double PictureCanvasLeft
        {
            get => pictureCanvasLeft;
            set => SetValue(ref pictureCanvasLeft, value);
        }

        public double PictureCanvasTop
        {
            get => pictureCanvasTop;
            set => SetValue(ref pictureCanvasTop, value);
        }

        public double PictureWidth
        {
            get => pictureWidth;
            set => SetValue(ref pictureWidth, value);
        }

        public double PictureHeight
        {
            get => pictureHeight;
            set => SetValue(ref pictureHeight, value);
        }
    }
}
