// Stand-in for Baidu Translate's picture translation (fanyi-api.baidu.com/api/trans/sdk/picture).
// The source text is the picture's text, read as the OCR route reads it (its lines joined by a
// line feed); the "translation" is that text tagged with the target language, e.g. "[zh] Hello".

namespace OutsideServices
{
    public partial class OutsideServicesServer
    {
        [Route("/api/trans/sdk/picture")]
        private ServiceResponse BaiduPictureTranslate(ServiceRequest request)
        {
            if (!request.Files.TryGetValue("image", out var bytes) || string.IsNullOrEmpty(request.Query["sign"]))
            {
                return ServiceResponse.Json(new { error_code = "54000", error_msg = "required parameter missing" });
            }
            string source = string.Join("\n", ReadLines(bytes));
            string target = $"[{request.Query["to"]}] {source}";
            return ServiceResponse.Json(new
            {
                error_code = "0",
                error_msg = "success",
                data = new
                {
                    from = request.Query["from"],
                    to = request.Query["to"],
                    sumSrc = source,
                    sumDst = target,
                    content = new[] { new { src = source, dst = target } }
                }
            });
        }
    }
}
