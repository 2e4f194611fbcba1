// Stand-in for Baidu AI Cloud (aip.baidubce.com): the access token and text recognition (OCR).
// OCR answers with the text the picture carries in its comment, one line a result.
using ImageMagick;
using System;
using System.Linq;

namespace OutsideServices
{
    public partial class OutsideServicesServer
    {
        [Route("/oauth/2.0/token")]
        private ServiceResponse BaiduToken(ServiceRequest request)
        {
            return ServiceResponse.Json(new { access_token = "token-" + request.Query["client_id"], expires_in = 2592000 });
        }

        [Route("/rest/2.0/ocr/v1/general_basic")]
        [Route("/rest/2.0/ocr/v1/accurate_basic")]
        private ServiceResponse BaiduOcr(ServiceRequest request)
        {
            if (string.IsNullOrEmpty(request.Query["access_token"]) || string.IsNullOrEmpty(request.Form["image"]))
            {
                return ServiceResponse.Json(new { error_code = 216101, error_msg = "param[image] not exist" });
            }
            using var image = new MagickImage(Convert.FromBase64String(request.Form["image"]));
            var lines = (image.Comment ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            return ServiceResponse.Json(new
            {
                log_id = DateTime.Now.Ticks,
                words_result_num = lines.Length,
                words_result = lines.Select(line => new { words = line }).ToArray()
            });
        }
    }
}
