namespace PictureViewer.Function.AiDrawing.Common.Caches
{
    /// <summary>
    /// 一张已缓存到本地的生成图片
    /// </summary>
    public class ImageCacheResult
    {
        /// <summary>
        /// 图片Id
        /// </summary>
        public string ImageId { get; set; }

        /// <summary>
        /// 本地原图路径
        /// </summary>
        public string OriginalPath { get; set; }
    }
}
