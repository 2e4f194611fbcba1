using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using PictureViewer.AIImage.ALIYun;

namespace PictureViewer.Converter.Tools
{
    /// <summary>
    /// Baidu OCR (general text recognition). The OUTSIDE_SERVICES_URL environment variable, when
    /// set, replaces the service's address (the local stand-in).
    /// </summary>
    public static class BaiduOCRInterfaceTool
    {
        private static string BaseUrl => Environment.GetEnvironmentVariable("OUTSIDE_SERVICES_URL") ?? "https://aip.baidubce.com";

        /// <summary>
        /// Sends the picture with the options; true with the recognised lines (joined by CRLF) and
        /// code 0, else false with the service's error code.
        /// </summary>
        public static bool RequestToOCRInterface(byte[] image, Dictionary<string, object> options, out string result, out int resultCode)
        {
            result = string.Empty;
            resultCode = -1;
            try
            {
                using var client = new WebClient { Encoding = Encoding.UTF8 };
                // The token as the AI image processors take it, off the caller's thread.
                var token = Task.Run(() => new BaiDuCloudImageProcessor().GetAccessToken()).Result;
                var form = new NameValueCollection { { "image", Convert.ToBase64String(image) } };
                foreach (var option in options)
                {
                    form.Add(option.Key, option.Value.ToString().ToLower());
                }
                var answer = JObject.Parse(Encoding.UTF8.GetString(client.UploadValues($"{BaseUrl}/rest/2.0/ocr/v1/general_basic?access_token={token}", form)));
                if (answer["error_code"] != null)
                {
                    resultCode = (int)answer["error_code"];
                    return false;
                }
                result = string.Join("\r\n", answer["words_result"].Select(w => (string)w["words"]));
                resultCode = 0;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
