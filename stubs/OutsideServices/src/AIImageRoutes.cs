// Stand-in for the AI image services: Baidu image processing (aip.baidubce.com/rest/2.0/image-process)
// and Alibaba image enhancement (imageenhan, RPC calls on "/") with the OSS bucket its pictures are
// uploaded to and its results read from. Every answer is computed from the request's picture:
// enhance = sharpen, quality/super-resolution = resize, colourise = sepia, inpainting = each marked
// region filled with its mean colour, style = the style picture's colours, dynamic image = a
// zooming animation.
using ImageMagick;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;

namespace OutsideServices
{
    public partial class OutsideServicesServer
    {
        /// <summary>
        /// The bucket's objects (uploads and results) by key.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> _bucket = new ConcurrentDictionary<string, byte[]>();

        /// <summary>
        /// A request with a body stores it as the object "key" (PUT); one without reads it (GET).
        /// </summary>
        [Route("/viapi-customer-temp")]
        private ServiceResponse OssObject(ServiceRequest request)
        {
            string key = request.Query["key"];
            if (request.Body.Length > 0)
            {
                _bucket[key] = request.Body;
                return new ServiceResponse { Body = new byte[0] };
            }
            return _bucket.TryGetValue(key ?? "", out var bytes)
                ? new ServiceResponse { ContentType = "application/octet-stream", Body = bytes }
                : new ServiceResponse { StatusCode = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("NoSuchKey") };
        }

        /// <summary>
        /// Baidu answers errors with status 200 and error_code/error_msg in place of image.
        /// </summary>
        [Route("/rest/2.0/image-process/v1/image_definition_enhance")]
        [Route("/rest/2.0/image-process/v1/image_quality_enhance")]
        [Route("/rest/2.0/image-process/v1/colourize")]
        [Route("/rest/2.0/image-process/v1/inpainting")]
        private ServiceResponse BaiduImageProcess(ServiceRequest request)
        {
            if (string.IsNullOrEmpty(request.Query["access_token"]))
            {
                return ServiceResponse.Json(new { error_code = 110, error_msg = "Access token invalid or no longer valid" });
            }
            try
            {
                string operation = request.Path.Substring(request.Path.LastIndexOf('/') + 1);
                JObject json = operation == "inpainting" ? JObject.Parse(Encoding.UTF8.GetString(request.Body)) : null;
                using var image = new MagickImage(Convert.FromBase64String(json != null ? (string)json["image"] : request.Form["image"]));
                switch (operation)
                {
                    case "image_definition_enhance":
                        image.Sharpen();
                        break;
                    case "image_quality_enhance":
                        image.Resize(image.Width * 2, image.Height * 2);
                        break;
                    case "colourize":
                        image.ColorSpace = ColorSpace.sRGB;
                        image.SepiaTone();
                        break;
                    default:
                        foreach (var r in (JArray)json["rectangle"])
                        {
                            FillWithMeanColour(image, (int)r["left"], (int)r["top"], (uint)r["width"], (uint)r["height"]);
                        }
                        break;
                }
                return ServiceResponse.Json(new { log_id = DateTime.Now.Ticks, image = image.ToBase64() });
            }
            catch (Exception ex)
            {
                return ServiceResponse.Json(new { log_id = DateTime.Now.Ticks, error_code = 216201, error_msg = "image format error: " + ex.Message });
            }
        }

        private static void FillWithMeanColour(MagickImage image, int left, int top, uint width, uint height)
        {
            using var region = image.CloneArea(new MagickGeometry(left, top, width, height));
            region.Resize(1, 1);
            region.Resize(new MagickGeometry(width, height) { IgnoreAspectRatio = true });
            image.Composite(region, left, top, CompositeOperator.Over);
        }

        /// <summary>
        /// An Imageenhan call (form fields Action, Version and the request's fields). The pictures
        /// it names must be objects of the bucket; a missing or unreadable one answers 400 with
        /// Code and Message.
        /// </summary>
        [Route("/")]
        private ServiceResponse Imageenhan(ServiceRequest request)
        {
            string action = request.Form["Action"];
            try
            {
                using var image = new MagickImage(BucketObject(request.Form["ImageURL"] ?? request.Form["Url"]));
                byte[] result = null;
                switch (action)
                {
                    case "EnhanceImageColor":
                        image.Sharpen();
                        break;
                    case "MakeSuperResolutionImage":
                        uint factor = uint.Parse(request.Form["UpscaleFactor"] ?? "2");
                        image.Resize(image.Width * factor, image.Height * factor);
                        break;
                    case "RemoveImageWatermark":
                        image.MedianFilter(3);
                        break;
                    case "ColorizeImage":
                        image.ColorSpace = ColorSpace.sRGB;
                        image.SepiaTone();
                        break;
                    case "ImitatePhotoStyle":
                        using (var style = new MagickImage(BucketObject(request.Form["StyleUrl"])))
                        {
                            image.Remap(style);
                        }
                        break;
                    case "GenerateDynamicImage":
                        result = ZoomAnimation(image);
                        break;
                    default:
                        throw new NotSupportedException("Specified api is not found: " + action);
                }
                string key = "imageenhan-result/" + Guid.NewGuid().ToString("N") + (result != null ? ".gif" : ".png");
                _bucket[key] = result ?? image.ToByteArray(MagickFormat.Png);
                string url = Url + "/viapi-customer-temp?key=" + Uri.EscapeDataString(key);
                object data = action == "MakeSuperResolutionImage" || action == "GenerateDynamicImage" ? new { Url = url } : (object)new { ImageURL = url };
                return ServiceResponse.Json(new { RequestId = Guid.NewGuid().ToString(), Data = data });
            }
            catch (Exception ex)
            {
                var error = ServiceResponse.Json(new { RequestId = Guid.NewGuid().ToString(), Code = "InvalidParameter", Message = ex.Message });
                error.StatusCode = 400;
                return error;
            }
        }

        private byte[] BucketObject(string url)
        {
            string key = url == null ? null : Uri.UnescapeDataString(new Uri(url).Query.Replace("?key=", ""));
            if (key == null || !_bucket.TryGetValue(key, out var bytes))
            {
                throw new FileNotFoundException("The picture at " + url + " cannot be downloaded.");
            }
            return bytes;
        }

        /// <summary>
        /// Ten frames that zoom into the centre and back out (operation 11: zoom in and out).
        /// </summary>
        private static byte[] ZoomAnimation(MagickImage image)
        {
            using var frames = new MagickImageCollection();
            foreach (uint step in new uint[] { 0, 1, 2, 3, 4, 5, 4, 3, 2, 1 })
            {
                var frame = (MagickImage)image.Clone();
                uint width = image.Width * (20 - step) / 20;
                uint height = image.Height * (20 - step) / 20;
                frame.Crop(new MagickGeometry((int)(image.Width - width) / 2, (int)(image.Height - height) / 2, width, height));
                frame.ResetPage();
                frame.Resize(new MagickGeometry(image.Width, image.Height) { IgnoreAspectRatio = true });
                frame.AnimationDelay = 10;
                frames.Add(frame);
            }
            return frames.ToByteArray(MagickFormat.Gif);
        }
    }
}
