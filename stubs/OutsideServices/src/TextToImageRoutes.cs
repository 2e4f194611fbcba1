// Stand-in for the text-to-image service (dashscope.aliyuncs.com, multimodal generation) and the
// download addresses of its pictures. Each picture is computed from the request: the size the
// request asks (parameters.size, "width*height"), a colour taken from the prompt and the picture's
// number, and the prompt in the PNG comment; parameters.n pictures, one a choice.
using ImageMagick;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace OutsideServices
{
    public partial class OutsideServicesServer
    {
        /// <summary>
        /// The generated pictures by id.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> _generated = new ConcurrentDictionary<string, byte[]>();

        [Route("/api/v1/services/aigc/multimodal-generation/generation")]
        private ServiceResponse TextToImage(ServiceRequest request)
        {
            var json = JObject.Parse(Encoding.UTF8.GetString(request.Body));
            // The request's model field is never read, so any model name, or none at all, gets the
            // same pictures; the real service requires a model and rejects a request without one.
            string prompt = string.Concat(json["input"]["messages"].SelectMany(m => m["content"]).Select(c => (string)c["text"]));
            string size = (string)json["parameters"]?["size"] ?? "1280*1280";
            int n = (int?)json["parameters"]?["n"] ?? 1;
            var wh = size.Split('*');

            var choices = new JArray();
            for (int i = 0; i < n; i++)
            {
                byte[] colour;
                using (var md5 = MD5.Create())
                {
                    colour = md5.ComputeHash(Encoding.UTF8.GetBytes(prompt + "#" + i));
                }
                using var image = new MagickImage(MagickColor.FromRgb(colour[0], colour[1], colour[2]), uint.Parse(wh[0]), uint.Parse(wh[1]));
                image.Comment = prompt;
                image.Format = MagickFormat.Png;
                string id = Guid.NewGuid().ToString("N");
                _generated[id] = image.ToByteArray();
                choices.Add(new JObject
                {
                    ["finish_reason"] = "stop",
                    ["message"] = new JObject
                    {
                        ["role"] = "assistant",
                        ["content"] = new JArray(new JObject { ["image"] = $"{Url}/t2i-result.png?id={id}", ["type"] = "image" }),
                    },
                });
            }
            var answer = new JObject
            {
                ["output"] = new JObject { ["choices"] = choices, ["finished"] = true },
                ["usage"] = new JObject { ["image_count"] = n, ["size"] = size },
                ["request_id"] = Guid.NewGuid().ToString(),
            };
            return new ServiceResponse { Body = Encoding.UTF8.GetBytes(answer.ToString()) };
        }

        [Route("/t2i-result.png")]
        private ServiceResponse TextToImageResult(ServiceRequest request)
        {
            return _generated.TryGetValue(request.Query["id"] ?? "", out var bytes)
                ? new ServiceResponse { ContentType = "image/png", Body = bytes }
                : new ServiceResponse { StatusCode = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("no such picture") };
        }
    }
}
