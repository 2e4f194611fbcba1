// Stand-in for AlibabaCloud.SDK.Imageenhan20190930 (image enhancement): the six calls the program
// makes, sent as RPC-style form posts (Action, Version, the request's fields) to the endpoint.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using AlibabaCloud.OpenApiClient;
using AlibabaCloud.SDK.Imageenhan20190930.Models;
using AlibabaCloud.TeaUtil.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tea;

namespace AlibabaCloud.SDK.Imageenhan20190930
{
    public class Client
    {
        private readonly OpenApiClient.Models.Config _config;

        public Client(OpenApiClient.Models.Config config)
        {
            _config = config;
        }

        /// <summary>
        /// runtime is ignored in every call here, unlike the SDK, which takes timeouts and retries
        /// from it.
        /// </summary>
        public Task<EnhanceImageColorResponse> EnhanceImageColorWithOptionsAsync(EnhanceImageColorRequest request, RuntimeOptions runtime)
            => CallAsync<EnhanceImageColorResponse>("EnhanceImageColor", request);

        public Task<MakeSuperResolutionImageResponse> MakeSuperResolutionImageWithOptionsAsync(MakeSuperResolutionImageRequest request, RuntimeOptions runtime)
            => CallAsync<MakeSuperResolutionImageResponse>("MakeSuperResolutionImage", request);

        public Task<RemoveImageWatermarkResponse> RemoveImageWatermarkWithOptionsAsync(RemoveImageWatermarkRequest request, RuntimeOptions runtime)
            => CallAsync<RemoveImageWatermarkResponse>("RemoveImageWatermark", request);

        public Task<ColorizeImageResponse> ColorizeImageWithOptionsAsync(ColorizeImageRequest request, RuntimeOptions runtime)
            => CallAsync<ColorizeImageResponse>("ColorizeImage", request);

        public Task<ImitatePhotoStyleResponse> ImitatePhotoStyleWithOptionsAsync(ImitatePhotoStyleRequest request, RuntimeOptions runtime)
            => CallAsync<ImitatePhotoStyleResponse>("ImitatePhotoStyle", request);

        public Task<GenerateDynamicImageResponse> GenerateDynamicImageWithOptionsAsync(GenerateDynamicImageRequest request, RuntimeOptions runtime)
            => CallAsync<GenerateDynamicImageResponse>("GenerateDynamicImage", request);

        /// <summary>
        /// An error answer (its JSON carries Code and Message) is thrown as TeaException.
        /// </summary>
        private async Task<T> CallAsync<T>(string action, object request) where T : ImageenhanResponse, new()
        {
            // No signature is made from the AccessKeySecret, unlike the SDK, which signs every RPC
            // request with it.
            var fields = new Dictionary<string, string>
            {
                { "Action", action },
                { "Version", "2019-09-30" },
                { "AccessKeyId", _config.AccessKeyId },
            };
            foreach (var p in JObject.FromObject(request).Properties())
            {
                if (p.Value.Type != JTokenType.Null)
                {
                    fields[p.Name] = p.Value.ToString();
                }
            }

            using (var client = new HttpClient())
            using (var response = await client.PostAsync(ServiceAddress.BaseUrl(_config.Endpoint) + "/", new FormUrlEncodedContent(fields)))
            {
                var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                if (!response.IsSuccessStatusCode)
                {
                    throw new TeaException(new Dictionary<string, object>
                    {
                        { "code", (string)json["Code"] },
                        { "message", (string)json["Message"] },
                    });
                }
                return new T { Body = json.ToObject<ImageenhanResponseBody>() };
            }
        }
    }
}

namespace AlibabaCloud.SDK.Imageenhan20190930.Models
{
    public class EnhanceImageColorAdvanceRequest { }

    public class EnhanceImageColorRequest
    {
        public string Mode { get; set; }
        public string OutputFormat { get; set; }
        public string ImageURL { get; set; }
    }

    public class MakeSuperResolutionImageRequest
    {
        public string Url { get; set; }
        public int? UpscaleFactor { get; set; }
    }

    public class RemoveImageWatermarkRequest
    {
        public string ImageURL { get; set; }
    }

    public class ColorizeImageRequest
    {
        public string ImageURL { get; set; }
    }

    public class ImitatePhotoStyleRequest
    {
        public string ImageURL { get; set; }
        public string StyleUrl { get; set; }
    }

    public class GenerateDynamicImageRequest
    {
        public string Url { get; set; }
        public string Operation { get; set; }
    }

    public class ImageenhanResponse
    {
        public ImageenhanResponseBody Body { get; set; }
    }

    public class ImageenhanResponseBody
    {
        public string RequestId { get; set; }
        public ImageenhanResponseBodyData Data { get; set; }
    }

    /// <summary>
    /// The colour, watermark, colourise and style calls answer ImageURL; the super-resolution and
    /// dynamic-image calls answer Url.
    /// </summary>
    public class ImageenhanResponseBodyData
    {
        public string ImageURL { get; set; }
        public string Url { get; set; }
    }

    public class EnhanceImageColorResponse : ImageenhanResponse { }
    public class MakeSuperResolutionImageResponse : ImageenhanResponse { }
    public class RemoveImageWatermarkResponse : ImageenhanResponse { }
    public class ColorizeImageResponse : ImageenhanResponse { }
    public class ImitatePhotoStyleResponse : ImageenhanResponse { }
    public class GenerateDynamicImageResponse : ImageenhanResponse { }
}
