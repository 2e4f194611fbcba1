/*
 * Turns the drawing page's choices into one text-to-image request body, holding a single message
 * with a single text part.
 */
using PictureViewer.Function.AiDrawing.HttpService.Model;
using PictureViewer.Function.AiDrawing.Mvvm.Models;

namespace PictureViewer.Function.AiDrawing.Common.Helpers
{
    /// <summary>
    /// 构建文生图请求体
    /// </summary>
    public static class RequestHelper
    {
        /// <summary>
        /// 由输入文本、风格、比例、数量和提示词优化构建请求体；风格描述接在输入文本之后，比例描述即图片尺寸
        /// </summary>
        public static QwenTextToImageBody GenarateQwenTextToImageBody(string inputText, DrawingStyle drawingStyle, DrawingScale drawingScale, int imageCount, bool isPromptExtend)
        {
            var text = inputText;
            if (!string.IsNullOrEmpty(drawingStyle?.Description))
            {
                // Example: input "a cat" with style description "watercolour" gives "a
                // cat，watercolour", joined by a full-width comma.
                text = $"{inputText}，{drawingStyle.Description}";
            }

            var body = new QwenTextToImageBody();
            var message = new QwenTextToImageMessage();
            message.Content.Add(new QwenTextToImageContent() { Text = text });
            body.Input.Messages.Add(message);

            if (!string.IsNullOrEmpty(drawingScale?.Description))
            {
                // Without a scale description, Size keeps its default of "1280*1280".
                body.Parameters.Size = drawingScale.Description;
            }
            // N and PromptExtend are always set here, overwriting their defaults of 1 and true.
            body.Parameters.N = imageCount;
            body.Parameters.PromptExtend = isPromptExtend;
            return body;
        }
    }
}
