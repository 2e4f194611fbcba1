/*
 * Wraps a DrawingResultItemVM as the Value of a messenger message, whose own type lets recipients
 * register for this request alone.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using PictureViewer.Function.AiDrawing.Controls;

namespace PictureViewer.Function.AiDrawing.Common.Messages
{
    public class DeleteDrawingResultItemMessage : ValueChangedMessage<DrawingResultItemVM>
    {
        public DeleteDrawingResultItemMessage(DrawingResultItemVM value) : base(value)
        {
        }
    }
}
