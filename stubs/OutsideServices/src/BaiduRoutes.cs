// Stand-in for Baidu AI Cloud (aip.baidubce.com): the access token and text recognition (OCR).
// OCR reads the picture's pixels with RapidOcrNet (PP-OCRv5 Latin models), one result a line.
using ImageMagick;
using RapidOcrNet;
using SkiaSharp;
using System;
using System.IO;
using System.Linq;

namespace OutsideServices
{
    public partial class OutsideServicesServer
    {
        /// <summary>
        /// The recogniser, with the models copied to models/v5 beside the program; one read at a time.
        /// </summary>
        private static readonly Lazy<RapidOcr> Ocr = new Lazy<RapidOcr>(() =>
        {
            string Model(string name) => Path.Combine(AppContext.BaseDirectory, "models", "v5", name);
            var ocr = new RapidOcr();
            ocr.InitModels(Model("ch_PP-OCRv5_mobile_det.onnx"), Model("ch_PP-LCNet_x0_25_textline_ori_cls_mobile.onnx"),
                Model("latin_PP-OCRv5_rec_mobile_infer.onnx"), Model("ppocrv5_latin_dict.txt"));
            return ocr;
        });

        /// <summary>
        /// The lines of text in the picture (any format Magick.NET reads), top to bottom.
        /// </summary>
        private static string[] ReadLines(byte[] picture)
        {
            using var image = new MagickImage(picture);
            using var bitmap = SKBitmap.Decode(image.ToByteArray(MagickFormat.Png));
            lock (Ocr)
            {
                return Ocr.Value.Detect(bitmap, RapidOcrOptions.Default).TextBlocks.Select(b => b.Text).ToArray();
            }
        }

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
            var lines = ReadLines(Convert.FromBase64String(request.Form["image"]));
            return ServiceResponse.Json(new
            {
                log_id = DateTime.Now.Ticks,
                words_result_num = lines.Length,
                words_result = lines.Select(line => new { words = line }).ToArray()
            });
        }
    }
}
