using System.Text.Json.Serialization;

namespace PictureViewer.Function.AiDrawing.HttpService.Model
{
    /// <summary>
    /// 通义千问文字转图片请求参数
    /// </summary>
    public class QwenTextToImageParameters
    {
        /// <summary>
        /// 图片尺寸，宽*高
        /// </summary>
        [JsonPropertyName("size")]
        public string Size { get; set; } = "1280*1280";

        /// <summary>
        /// 图片数量
        /// </summary>
        [JsonPropertyName("n")]
        public int N { get; set; } = 1;

        /// <summary>
        /// 是否使用提示词优化
        /// </summary>
        [JsonPropertyName("prompt_extend")]
        public bool PromptExtend { get; set; } = true;
    }
}
