/*
 * Carries a DrawingResultItemVM as its Value, and is a separate class from the delete message so
 * that recipients can tell the two apart.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using PictureViewer.Function.AiDrawing.Controls;

namespace PictureViewer.Function.AiDrawing.Common.Messages
{
    public class ReGenarateDrawingResultItemMessage : ValueChangedMessage<DrawingResultItemVM>
    {
        public ReGenarateDrawingResultItemMessage(DrawingResultItemVM value) : base(value)
        {
        }
    }
}
