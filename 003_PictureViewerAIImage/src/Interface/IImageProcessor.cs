/*
 * Declares a contract for image operations that return a string result, plus a read-only
 * credential pair. Four operations take base64 image data, and ClearWatermarks also takes the
 * regions to clean. ImitatePhotoStyle and GenerateDynamicImage take paths instead.
 */
using System.Threading.Tasks;
using PictureViewer.AIImage.Model;

namespace PictureViewer.AIImage.Interface
{
    public interface IImageProcessor
    {
        string AccessKeyId { get; }
        string AccessKeySecret { get; }

        /// <summary>
        /// 将人像或产品图片的像素点颜色、图片对比度、锐利度和整体图片光影亮度等信息进行细化，提升图片的色彩饱和度和光影效果，让图片变得更加清晰。
        /// </summary>
        Task<string> EnhanceImageClarity(string base64);

        /// <summary>
        /// 该功能对图片进行处理，使饼则中因拉伸发生的图像失真得到缓解，避免图像模糊。
        /// </summary>
        Task<string> LosslessScaleImage(string base64);

        /// <summary>
        /// 该功能对包含检测文字的图片进行处理，以实现去除检测文字的目的。
        /// </summary>
        Task<string> ClearWatermarks(string base64, RectangleRegion[] regionArray);

        /// <summary>
        /// 发送黑白照片，获取彩色图片 。
        /// </summary>
        Task<string> ColorizeImage(string base64);

        /// <summary>
        /// Takes a path to the photo and a path to the style image, not base64.
        /// </summary>
        Task<string> ImitatePhotoStyle(string path, string stylePath);

        /// <summary>
        /// 让照片动起来
        /// </summary>
        Task<string> GenerateDynamicImage(string path, string Operation);
    }
}
