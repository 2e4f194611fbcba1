/*
 * Posts a text-to-image request body through HttpRestClient and returns the deserialized output.
 * It sends a POST with an empty relative path, passes the response to HandleError, and then
 * returns the response's Data.
 */
using PictureViewer.Function.AiDrawing.HttpService.Base;
using PictureViewer.Function.AiDrawing.HttpService.Model;
using System.Threading;
using System.Threading.Tasks;

namespace PictureViewer.Function.AiDrawing.HttpService.Services
{
    /// <summary>
    /// 文字转图片服务
    /// </summary>
    public class TextToImageService
    {
        /// <summary>
        /// 异步生成图片
        /// </summary>
        /// <param name="body">通义千问文字转图片请求体</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>通义千问文字转图片输出结果，失败时返回null</returns>
        public static async Task<QwenTextToImageOutput?> GenerateImageAsync(QwenTextToImageBody body, CancellationToken cancellationToken = default)
        {
            var httpClient = new HttpRestClient();// 使用默认的HttpClient实例
            // The empty path leaves the target address entirely to how HttpRestClient is set up.
            var response = await httpClient.PostAsync<QwenTextToImageOutput>("", body, cancellationToken);
            httpClient.HandleError(response);
            // Whatever HandleError does, the caller gets response.Data as it came back, which is
            // null when the call failed.
            return response.Data;
        }
    }
}
