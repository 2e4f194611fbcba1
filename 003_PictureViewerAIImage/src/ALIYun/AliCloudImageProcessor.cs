/*
 * Sends images to Alibaba Cloud's image-enhancement service and returns the URL of each processed
 * result. Most methods follow one path: build a fresh Client through CreateClient, decode the
 * caller's base64 into a MemoryStream, upload it through FileUtils to get a URL, put that URL into
 * an operation-specific request, and await the matching WithOptionsAsync call. ClearWatermarks and
 * the style image in ImitatePhotoStyle are read from local paths instead of base64. Apart from the
 * two credential properties, the methods share no state. Every method except ClearWatermarks
 * catches all exceptions, prints the message and returns null, so callers must treat null as
 * failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AlibabaCloud.SDK.Imageenhan20190930.Models;
using AlibabaCloud.SDK.Imageenhan20190930;
using AlibabaCloud.SDK.VIAPI.Utils;
using Tea;
using PictureViewer.AIImage.Model;

namespace PictureViewer.AIImage.ALIYun
{
    public class AliCloudImageProcessor
    {
        /// <summary>
        /// Both credential properties feed CreateClient and every FileUtils.getInstance call, so
        /// the service client and the uploader use the same key pair.
        /// </summary>
        public string AccessKeyId { get => "YOUR_ACCESS_KEY_ID"; }
        public string AccessKeySecret { get => "YOUR_ACCESS_KEY_SECRET"; }

        /// <summary>
        /// Builds a new client on every call and caches nothing, so each public method gets its own
        /// client.
        /// </summary>
        public Client CreateClient()
        {
            var config = new AlibabaCloud.OpenApiClient.Models.Config
            {
                AccessKeyId = AccessKeyId,
                AccessKeySecret = AccessKeySecret,

                Endpoint = "imageenhan.cn-shanghai.aliyuncs.com",
            };
            return new Client(config);
        }
        /// <summary>
        /// 将人像或产品图片的像素点颜色、图片对比度、锐利度和整体图片光影亮度等信息进行细化，提升图片的色彩饱和度和光影效果，让图片变得更加清晰。
        /// </summary>
        public async Task<string> EnhanceImageClarity(string filename, string base64)
        {
            try
            {
                Client client = CreateClient();

                EnhanceImageColorAdvanceRequest enhanceImageColorAdvanceRequest = new EnhanceImageColorAdvanceRequest();

                FileUtils fileUtils = FileUtils.getInstance(AccessKeyId, AccessKeySecret);

                // Malformed base64 throws FormatException here, and null throws
                // ArgumentNullException; the general catch below turns either into a printed
                // message and a null result.
                byte[] imageBytes = Convert.FromBase64String(base64);
                using (MemoryStream memoryStream = new MemoryStream(imageBytes))
                {
                    // The request types used here take an image URL rather than bytes, so the
                    // decoded image is uploaded first and the address that Upload returns is
                    // passed on.
                    string imgPath = fileUtils.Upload(filename, memoryStream);

                    // Rec709 is the colour mode and png the output format; this colour-enhancement
                    // request is how the clarity described in the summary is requested.
                    EnhanceImageColorRequest enhanceImageColorRequest = new EnhanceImageColorRequest
                    {
                        Mode = "Rec709",
                        OutputFormat = "png",
                        ImageURL = imgPath,
                    };

                    AlibabaCloud.TeaUtil.Models.RuntimeOptions runtime = new AlibabaCloud.TeaUtil.Models.RuntimeOptions();
                    var enhanceImageColorResponse = await client.EnhanceImageColorWithOptionsAsync(enhanceImageColorRequest, runtime);
                    // Returns the service's result URL, not image data. A missing Body or Data
                    // throws NullReferenceException, which ends in the general catch and yields
                    // null.
                    return enhanceImageColorResponse.Body.Data.ImageURL;
                }
            }
            catch (TeaException error)
            {
                // SDK errors are only printed; control falls through to the final return null.
                Console.WriteLine(error.Message);
            }
            catch (Exception _error)
            {
                // Any other exception, such as bad base64 or a failed upload, is wrapped in a
                // TeaException holding its message and printed the same way.
                TeaException error = new TeaException(new Dictionary<string, object>
                {
                    { "message", _error.Message }
                });
                Console.WriteLine(error.Message);
            }
            // Reached only after one of the catches, so null is this method's single failure
            // signal.
            return null;
        }

        /// <summary>
        /// Uses the same upload-then-call path as EnhanceImageClarity. upscaleFactor is passed
        /// through unchecked, with 2 as the default.
        /// </summary>
        public async Task<string> LosslessScaleImage(string filename, string base64, int upscaleFactor = 2)
        {
            try
            {
                Client client = CreateClient();

                byte[] imageBytes = Convert.FromBase64String(base64);
                using (MemoryStream memoryStream = new MemoryStream(imageBytes))
                {
                    FileUtils fileUtils = FileUtils.getInstance(AccessKeyId, AccessKeySecret);
                    string imgPath = fileUtils.Upload(filename, memoryStream);

                    MakeSuperResolutionImageRequest makeSuperResolutionImageRequest = new MakeSuperResolutionImageRequest
                    {
                        Url = imgPath,
                        UpscaleFactor = upscaleFactor,
                    };

                    AlibabaCloud.TeaUtil.Models.RuntimeOptions runtime = new AlibabaCloud.TeaUtil.Models.RuntimeOptions();
                    var makeSuperResolutionImageResponse = await client.MakeSuperResolutionImageWithOptionsAsync(makeSuperResolutionImageRequest, runtime);
                    // In this response the result field is Url, not ImageURL as in the colour
                    // calls.
                    return makeSuperResolutionImageResponse.Body.Data.Url;
                }
            }
            catch (TeaException error)
            {
                Console.WriteLine(error.Message);
            }
            catch (Exception _error)
            {
                TeaException error = new TeaException(new Dictionary<string, object>
                {
                    { "message", _error.Message }
                });
                Console.WriteLine(error.Message);
            }
            return null;
        }

        /// <summary>
        /// Takes a local file path rather than base64 and uploads it with the single-argument
        /// Upload. Unlike the other methods, it catches nothing, so errors from CreateClient, the
        /// upload or the service reach the caller instead of becoming null.
        /// </summary>
        public async Task<string> ClearWatermarks(string path, RectangleRegion[] regionArray)
        {
            Client client = CreateClient();
            var runtime = new AlibabaCloud.TeaUtil.Models.RuntimeOptions();
            try
            {
                FileUtils fileUtils = FileUtils.getInstance(AccessKeyId, AccessKeySecret);
                string imgPath = fileUtils.Upload(path);

                RemoveImageWatermarkRequest removeImageWatermarkRequest = new RemoveImageWatermarkRequest
                {
                    ImageURL = imgPath,
                };

                var response = await client.RemoveImageWatermarkWithOptionsAsync(removeImageWatermarkRequest, runtime);
                return response.Body.Data.ImageURL;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uploads the decoded image and requests colourization; result and failure handling match
        /// EnhanceImageClarity.
        /// </summary>
        public async Task<string> ColorizeImage(string filename, string base64)
        {
            try
            {
                Client client = CreateClient();

                FileUtils fileUtils = FileUtils.getInstance(AccessKeyId, AccessKeySecret);
                byte[] imageBytes = Convert.FromBase64String(base64);
                using (MemoryStream memoryStream = new MemoryStream(imageBytes))
                {
                    string imgPath = fileUtils.Upload(filename,memoryStream);

                    ColorizeImageRequest colorizeImageRequest = new ColorizeImageRequest
                    {
                        ImageURL = imgPath,
                    };

                    AlibabaCloud.TeaUtil.Models.RuntimeOptions runtime = new AlibabaCloud.TeaUtil.Models.RuntimeOptions();
                    var colorizeImageResponse = await client.ColorizeImageWithOptionsAsync(colorizeImageRequest, runtime);
                    return colorizeImageResponse.Body.Data.ImageURL;
                }
            }
            catch (TeaException error)
            {
                Console.WriteLine(error.Message);
            }
            catch (Exception _error)
            {
                TeaException error = new TeaException(new Dictionary<string, object>
                {
                    { "message", _error.Message }
                });
                Console.WriteLine(error.Message);
            }
            return null;
        }

        /// <summary>
        /// Makes two uploads, the style image from a local path first and then the photo from
        /// base64. If the style upload throws, the photo is never uploaded and the method returns
        /// null.
        /// </summary>
        public async Task<string> ImitatePhotoStyle(string filename, string originalBase64, string stylePath)
        {
            try
            {
                Client client = CreateClient();

                ImitatePhotoStyleRequest imitatePhotoStyleRequest = new ImitatePhotoStyleRequest();

                FileUtils fileUtils = FileUtils.getInstance(AccessKeyId, AccessKeySecret);
                string styleUrl = fileUtils.Upload(stylePath);

                byte[] imageBytes = Convert.FromBase64String(originalBase64);
                using (MemoryStream memoryStream = new MemoryStream(imageBytes))
                {
                    string imageUrl = fileUtils.Upload(filename,memoryStream);

                    // ImageURL is the photo to restyle and StyleUrl is the uploaded reference
                    // image.
                    imitatePhotoStyleRequest.ImageURL = imageUrl;
                    imitatePhotoStyleRequest.StyleUrl = styleUrl;
                    AlibabaCloud.TeaUtil.Models.RuntimeOptions runtime = new AlibabaCloud.TeaUtil.Models.RuntimeOptions();
                    var imitatePhotoStyleResponse = await client.ImitatePhotoStyleWithOptionsAsync(imitatePhotoStyleRequest, runtime);
                    return imitatePhotoStyleResponse.Body.Data.ImageURL;
                }
            }
            catch (TeaException error)
            {
                Console.WriteLine(error.Message);
            }
            catch (Exception _error)
            {
                TeaException error = new TeaException(new Dictionary<string, object>
                {
                    { "message", _error.Message }
                });
                Console.WriteLine(error.Message);
            }
            return null;
        }

        /// <summary>
        /// 1:云台左右平摇
        /// 8:3D缩进
        /// 9:3D快速放大
        /// 10:3D缓慢放大
        /// 11:镜头拉远拉近
        /// </summary>
        public async Task<string> GenerateDynamicImage(string filename, string base64, string operation = "11")
        {
            try
            {
                Client client = CreateClient();
                FileUtils fileUtils = FileUtils.getInstance(AccessKeyId, AccessKeySecret);

                byte[] imageBytes = Convert.FromBase64String(base64);
                using (MemoryStream memoryStream = new MemoryStream(imageBytes))
                {
                    string imageUrl = fileUtils.Upload(filename,memoryStream);

                    // operation is sent as the string code from the summary list, defaulting to
                    // 11. It is not checked here, so any string is sent to the service.
                    GenerateDynamicImageRequest generateDynamicImageRequest = new GenerateDynamicImageRequest
                    {
                        Url = imageUrl,
                        Operation = operation,
                    };

                    AlibabaCloud.TeaUtil.Models.RuntimeOptions runtime = new AlibabaCloud.TeaUtil.Models.RuntimeOptions();
                    var generateDynamicImageResponse = await client.GenerateDynamicImageWithOptionsAsync(generateDynamicImageRequest, runtime);

                    // As in LosslessScaleImage, the result is read from the Url field.
                    return generateDynamicImageResponse.Body.Data.Url;
                }
            }
            catch (TeaException error)
            {
                Console.WriteLine(error.Message);
            }
            catch (Exception _error)
            {
                TeaException error = new TeaException(new Dictionary<string, object>
                {
                    { "message", _error.Message }
                });
                Console.WriteLine(error.Message);
            }
            return null;
        }
    }
}
