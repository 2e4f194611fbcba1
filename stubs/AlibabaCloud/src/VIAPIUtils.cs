// Stand-in for AlibabaCloud.SDK.VIAPI.Utils.FileUtils: uploads a picture to the temporary OSS
// bucket the image services read from, and returns its URL.
using System.IO;
using System.Net.Http;
using AlibabaCloud.OpenApiClient;

namespace AlibabaCloud.SDK.VIAPI.Utils
{
    public class FileUtils
    {
        private const string BucketHost = "oss-cn-shanghai.aliyuncs.com";

        private readonly string _accessKeyId;

        private FileUtils(string accessKeyId)
        {
            _accessKeyId = accessKeyId;
        }

        public static FileUtils getInstance(string accessKeyId, string accessKeySecret)
        {
            return new FileUtils(accessKeyId);
        }

        public string Upload(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return Upload(Path.GetFileName(filePath), stream);
            }
        }

        /// <summary>
        /// PUTs the bytes as the object "accessKeyId/fileName"; the URL that PUT went to reads the
        /// object back. A refused upload throws.
        /// </summary>
        public string Upload(string fileName, Stream stream)
        {
            var url = ServiceAddress.BaseUrl(BucketHost) + "/viapi-customer-temp?key=" + System.Uri.EscapeDataString(_accessKeyId + "/" + fileName);
            using (var client = new HttpClient())
            using (var response = client.PutAsync(url, new StreamContent(stream)).Result)
            {
                response.EnsureSuccessStatusCode();
                return url;
            }
        }
    }
}
