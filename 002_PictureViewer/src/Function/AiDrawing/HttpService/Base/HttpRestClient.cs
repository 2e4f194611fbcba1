/*
 * Sends JSON POSTs to the text-to-image endpoint. BaseAddress picks the host, PostAsync builds a
 * short-lived RestClient for each call, and HandleError logs unsuccessful responses for callers
 * that check them.
 */
using RestSharp;
using System;
using System.Threading;
using System.Threading.Tasks;
using Torlavex.Common;

namespace PictureViewer.Function.AiDrawing.HttpService.Base
{
    /// <summary>
    /// 基于RestSharp的HTTP客户端，请求体与响应体使用System.Text.Json序列化
    /// </summary>
    public class HttpRestClient
    {
        /// <summary>
        /// 文生图服务地址；环境变量OUTSIDE_SERVICES_URL指向本地替身服务时改用其地址
        /// </summary>
        public static string BaseAddress
        {
            get
            {
                var local = Environment.GetEnvironmentVariable("OUTSIDE_SERVICES_URL");
                // A trailing slash is trimmed, so a value ending in "/" does not produce a doubled
                // slash before "/api".
                var host = string.IsNullOrEmpty(local) ? "https://dashscope.aliyuncs.com" : local.TrimEnd('/');
                return host + "/api/v1/services/aigc/multimodal-generation/generation";
            }
        }

        /// <summary>
        /// POST请求，body以JSON发送；失败时不抛出，结果见响应的状态；取消时抛出OperationCanceledException
        /// </summary>
        public async Task<RestResponse<T>> PostAsync<T>(string url, object body, CancellationToken cancellationToken = default)
        {
            // A new client is made for each call and disposed when the method returns, so
            // BaseAddress is read fresh every time.
            using var client = new RestClient(new RestClientOptions(BaseAddress));
            var request = new RestRequest(url, Method.Post).AddJsonBody(body);
            var response = await client.ExecuteAsync<T>(request, cancellationToken);
            // ExecuteAsync reports failures, cancellation included, in the response, so this line
            // turns a cancelled call into an exception.
            cancellationToken.ThrowIfCancellationRequested();
            return response;
        }

        /// <summary>
        /// 请求失败时记录错误
        /// </summary>
        public void HandleError(RestResponse response)
        {
            if (response.IsSuccessful)
            {
                return;
            }
            TorlavexDev.Logger.Error($"请求失败: {response.ResponseStatus} {(int)response.StatusCode} {response.ErrorMessage}", nameof(HandleError));
        }
    }
}
