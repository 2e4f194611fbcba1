/*
 * Response shapes for the text-to-image call, read with System.Text.Json: output, then choices,
 * each with a message whose content parts carry the image URL and a type.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PictureViewer.Function.AiDrawing.HttpService.Model
{
    /// <summary>
    /// 通义千问文字转图片输出结果
    /// </summary>
    public class QwenTextToImageOutput
    {
        [JsonPropertyName("output")]
        public QwenOutput Output { get; set; }

        public QwenTextToImageOutput()
        {
            // Output and Choices start non-null, so a reply that lacks them reads as having no
            // choices; Message and Content have no default and may be null.
            Output = new QwenOutput();
        }
    }

    public class QwenOutput
    {
        [JsonPropertyName("choices")]
        public List<QwenChoice> Choices { get; set; } = new List<QwenChoice>();
    }

    public class QwenChoice
    {
        [JsonPropertyName("message")]
        public QwenResponseMessage Message { get; set; }
    }

    public class QwenResponseMessage
    {
        [JsonPropertyName("content")]
        public List<QwenResponseContent> Content { get; set; }
    }

    public class QwenResponseContent
    {
        /// <summary>
        /// 图片下载地址
        /// </summary>
        [JsonPropertyName("image")]
        public string ImageUrl { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }
    }
}
