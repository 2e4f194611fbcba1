/*
 * Every processing kind costs 10 points, Cropping and Text included, whatever value is passed.
 */
using PictureViewer.Enums;

namespace PictureViewer.Extensions
{
    public static class AIImageProcessingExtensions
    {
        /// <summary>
        /// 一次处理所需点数。点数与AI绘图共用（VipPointsHelper），AI绘图每生成一张图需要10点；
        /// AI修图每次生成一张图，按同价计。
        /// </summary>
        public static int Required(this AIImageProcessing processing)
        {
            return 10;
        }
    }
}
