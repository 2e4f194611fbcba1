/*
 * Describes the JSON request body for a text-to-image call. It holds a model name, an input with a
 * list of role-tagged messages whose content is a list of text parts, and a parameters object.
 * Every nested object and list is created when the body is constructed, so a new body serializes
 * with empty collections instead of nulls.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PictureViewer.Function.AiDrawing.HttpService.Model
{
    public class QwenTextToImageBody
    {
        [JsonPropertyName("model")]
        public string Model { get; set; } = "wan2.6-t2i";

        [JsonPropertyName("input")]
        public QwenTextToImageInput Input { get; set; } = new QwenTextToImageInput();

        [JsonPropertyName("parameters")]
        public QwenTextToImageParameters Parameters { get; set; } = new QwenTextToImageParameters();
    }

    public class QwenTextToImageInput
    {
        [JsonPropertyName("messages")]
        public List<QwenTextToImageMessage> Messages { get; set; } = new List<QwenTextToImageMessage>();
    }

    public class QwenTextToImageMessage
    {
        /// <summary>
        /// Role defaults to user, so a caller that fills in only Text still sends a user message.
        /// </summary>
        [JsonPropertyName("role")]
        public string Role { get; set; } = "user";

        [JsonPropertyName("content")]
        public List<QwenTextToImageContent> Content { get; set; } = new List<QwenTextToImageContent>();
    }

    public class QwenTextToImageContent
    {
        [JsonPropertyName("text")]
        public string Text { get; set; } = string.Empty;
    }
}
