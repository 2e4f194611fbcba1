/*
 * Posts a picture file to Baidu's picture translation service as multipart form data. It returns
 * true with the summed translated text, or false with the service's error message or the
 * exception's message. Each request is signed with an MD5 over the app id, the picture's own MD5,
 * a random salt, fixed cuid and mac values and the secret key.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace PictureViewer.Converter.Tools
{
    /// <summary>
    /// Baidu picture translation. The OUTSIDE_SERVICES_URL environment variable, when set, replaces
    /// the service's address (the local stand-in).
    /// </summary>
    public static class BaiduTranslateApiTool
    {
        private const string AppId = "YOUR_APP_ID";
        private const string SecretKey = "YOUR_SECRET_KEY";

        private static string BaseUrl => Environment.GetEnvironmentVariable("OUTSIDE_SERVICES_URL") ?? "https://fanyi-api.baidu.com";

        /// <summary>
        /// Translates the text in the picture from one language to the other; true with the
        /// translated text, else false with the error message.
        /// </summary>
        public static async Task<Tuple<bool, string>> TranslateImage(string path, string from, string to)
        {
            try
            {
                byte[] image = File.ReadAllBytes(path);
                // Random.Next excludes its upper bound, so the salt is a six-digit number from
                // 100000 to 999998.
                string salt = new Random().Next(100000, 999999).ToString();
                // The fixed "APICUID" and "mac" in the signed text must match the cuid and mac
                // sent in the query.
                string sign = Md5($"{AppId}{Md5(image)}{salt}APICUIDmac{SecretKey}");
                using var client = new HttpClient();
                using var content = new MultipartFormDataContent { { new ByteArrayContent(image), "image", Path.GetFileName(path) } };
                var response = await client.PostAsync($"{BaseUrl}/api/trans/sdk/picture?from={from}&to={to}&appid={AppId}&salt={salt}&cuid=APICUID&mac=mac&version=3&paste=0&sign={sign}", content).ConfigureAwait(false);
                var answer = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                // error_code is compared as a string. An answer without it reads as null, which is
                // not "0", so it counts as a failure.
                if ((string)answer["error_code"] != "0")
                {
                    return Tuple.Create(false, (string)answer["error_msg"]);
                }
                return Tuple.Create(true, (string)answer["data"]["sumDst"]);
            }
            catch (Exception ex)
            {
                return Tuple.Create(false, ex.Message);
            }
        }

        private static string Md5(string text) => Md5(Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// Gives 32 lower-case hex characters with no dashes.
        /// </summary>
        private static string Md5(byte[] data)
        {
            using var md5 = MD5.Create();
            return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLower();
        }
    }
}
