/*
 * Holds one aspect-ratio choice for the drawing panel: a ratio label, a pixel-size text and a
 * preview image that defaults to the square icon.
 */
using PictureViewer.Function.AiDrawing.Controls;
using GalaSoft.MvvmLight;

namespace PictureViewer.Function.AiDrawing.Mvvm.Models
{
    public class DrawingScale
    {

        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public string ImageUrl { get; set; } = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/方图.png";
    }
}
