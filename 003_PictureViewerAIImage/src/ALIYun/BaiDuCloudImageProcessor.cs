/*
 * Calls a REST image-processing API through RestSharp, sending base64 image data and returning the
 * image field of the reply. Each image method first fetches a new OAuth access token through
 * GetAccessToken, appends it to the endpoint's query string, posts the image and deserializes the
 * reply into ImageResponseMessage. A single RestClient per instance serves both the token request
 * and the image requests. Each image method returns null for empty input, an empty token, a
 * non-success status or any exception, so null carries no reason.
 */
using Newtonsoft.Json;
using PictureViewer.AIImage.Model;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace PictureViewer.AIImage.ALIYun
{
    public class BaiDuCloudImageProcessor
    {
        public string AccessKeyId { get => "YOUR_API_KEY"; }
        public string AccessKeySecret { get => "YOUR_SECRET_KEY"; }

        /// <summary>
        /// A single RestClient per instance, shared by the token request and the image requests.
        /// OUTSIDE_SERVICES_URL points it at the local outside-services stand-in.
        /// </summary>
        RestClient _RestClient = new RestClient(Environment.GetEnvironmentVariable("OUTSIDE_SERVICES_URL") ?? "https://aip.baidubce.com");

        /// <summary>
        /// Exchanges the key pair for a token using the client_credentials grant. Tokens are not
        /// cached, so each image call makes two HTTP requests. Failures here are not caught: null
        /// content, or a reply without access_token, makes deserialization or ToString throw, and
        /// the calling method's catch turns that into null.
        /// </summary>
        public async Task<string> GetAccessToken()
        {
            var request = new RestRequest("/oauth/2.0/token", Method.Post);
            request.AddParameter("grant_type", "client_credentials");
            request.AddParameter("client_id", AccessKeyId);
            request.AddParameter("client_secret", AccessKeySecret);
            var response = await _RestClient.ExecuteAsync(request);
            dynamic responseData = JsonConvert.DeserializeObject(response.Content);
            string accessToken = responseData.access_token.ToString();
            return accessToken;
        }

        public async Task<string> EnhanceImageClarity(string base64)
        {
            try
            {
                // Null or empty input returns null without any network call.
                if (!string.IsNullOrEmpty(base64))
                {
                    string accessToken = await GetAccessToken();
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        // The token travels in the query string. On a POST, AddParameter puts
                        // image into the form body, which matches the urlencoded Content-Type
                        // header.
                        RestRequest request = new RestRequest($"/rest/2.0/image-process/v1/image_definition_enhance?access_token={accessToken}", Method.Post);
                        request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                        request.AddParameter("image", base64);
                        RestResponse response = await _RestClient.ExecuteAsync(request);
                        // Only the HTTP status is checked. A success reply whose JSON has no image
                        // field deserializes with image left null, and that null is returned.
                        if (response.IsSuccessStatusCode)
                        {
                            string responseBody = response.Content;
                            ImageResponseMessage message = JsonConvert.DeserializeObject<ImageResponseMessage>(responseBody);
                            return message.image;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any exception, including a failure inside GetAccessToken, ends here as null.
                return null;
            }
        }

        /// <summary>
        /// Same form-encoded flow as EnhanceImageClarity, sent to the image_quality_enhance
        /// endpoint.
        /// </summary>
        public async Task<string> LosslessScaleImage(string base64)
        {
            try
            {
                if (!string.IsNullOrEmpty(base64))
                {
                    string accessToken = await GetAccessToken();
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        RestRequest request = new RestRequest($"/rest/2.0/image-process/v1/image_quality_enhance?access_token={accessToken}", Method.Post);
                        request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                        request.AddParameter("image", base64);
                        RestResponse response = await _RestClient.ExecuteAsync(request);
                        if (response.IsSuccessStatusCode)
                        {
                            string responseBody = response.Content;
                            ImageResponseMessage message = JsonConvert.DeserializeObject<ImageResponseMessage>(responseBody);
                            return message.image;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the form-encoded methods, this one posts JSON carrying the image and the regions
        /// to repaint. Each RectangleRegion serializes as left, top, width and height.
        /// </summary>
        public async Task<string> ClearWatermarks(string base64, RectangleRegion[] regionArray)
        {
            try
            {
                if (!string.IsNullOrEmpty(base64))
                {
                    string accessToken = await GetAccessToken();
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        RestRequest request = new RestRequest($"/rest/2.0/image-process/v1/inpainting?access_token={accessToken}", Method.Post);
                        request.AddHeader("Content-Type", "application/json");

                        // An empty regionArray sends an empty rectangle list; a null array sends
                        // rectangle as null.
                        var json = JsonConvert.SerializeObject(new
                        {
                            image = base64,
                            rectangle = regionArray
                        });

                        request.AddJsonBody(json);

                        RestResponse response = await _RestClient.ExecuteAsync(request);
                        if (response.IsSuccessStatusCode)
                        {
                            string responseBody = response.Content;
                            ImageResponseMessage message = JsonConvert.DeserializeObject<ImageResponseMessage>(responseBody);
                            return message.image;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same form-encoded flow as EnhanceImageClarity, sent to the colourize endpoint.
        /// </summary>
        public async Task<string> ColorizeImage(string base64)
        {
            try
            {
                if (!string.IsNullOrEmpty(base64))
                {
                    string accessToken = await GetAccessToken();
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        RestRequest request = new RestRequest($"/rest/2.0/image-process/v1/colourize?access_token={accessToken}", Method.Post);
                        request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                        request.AddParameter("image", base64);
                        RestResponse response = await _RestClient.ExecuteAsync(request);
                        if (response.IsSuccessStatusCode)
                        {
                            string responseBody = response.Content;
                            ImageResponseMessage message = JsonConvert.DeserializeObject<ImageResponseMessage>(responseBody);
                            return message.image;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
