/*
 * Downloads a generated image over one shared HttpClient and writes it to the original-image
 * folder under its image Id, then returns the Id and the local path.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Torlavex.AppBase;

namespace PictureViewer.Function.AiDrawing.Common.Caches
{
    /// <summary>
    /// 生成图片的本地缓存
    /// </summary>
    public static class ImageCacheService
    {
        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// 原图缓存文件夹
        /// </summary>
        public static string OriPath => Path.Combine(AppManager.Current.DataDir, "AiDrawing", "Original");

        /// <summary>
        /// 下载图片到缓存文件夹，文件以图片Id命名
        /// </summary>
        public static async Task<ImageCacheResult> ProcessImageAsync(string imageUrl, string imageId, CancellationToken cancellationToken = default)
        {
            Directory.CreateDirectory(OriPath);

            // The extension comes from the URL path, so any query string is ignored:
            // ".../a/b.jpg?sig=1" gives ".jpg", and a path with no extension gets ".png".
            var extension = Path.GetExtension(new Uri(imageUrl).AbsolutePath);
            if (string.IsNullOrEmpty(extension))
            {
                extension = ".png";
            }
            var filePath = Path.Combine(OriPath, imageId + extension);

            using (var response = await httpClient.GetAsync(imageUrl, cancellationToken))
            {
                // A non-success status throws here, before any file is written.
                response.EnsureSuccessStatusCode();
                var data = await response.Content.ReadAsByteArrayAsync();
                // Replaces any earlier file with the same Id and extension.
                File.WriteAllBytes(filePath, data);
            }

            return new ImageCacheResult
            {
                ImageId = imageId,
                OriginalPath = filePath,
            };
        }
    }
}
