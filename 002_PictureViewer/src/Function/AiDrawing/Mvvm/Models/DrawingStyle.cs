/*
 * Holds one drawing style tile, made up of a title, a description phrase and a preview image. The
 * image falls back to a default picture when none is set, which the 更多 entry relies on.
 */
using PictureViewer.Function.AiDrawing.Controls;
using GalaSoft.MvvmLight;

namespace PictureViewer.Function.AiDrawing.Mvvm.Models
{
    public class DrawingStyle
    {
        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public string ImageUrl { get; set; } = "pack://application:,,,/PictureViewer;component/Function/AiDrawing/Assets/Images/drawingStyleDefault.png"; 
    }
}
