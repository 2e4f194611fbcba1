/*
 * Converts a video to an animated GIF on a pool thread with Magick.NET and reports success as a
 * bool.
 */
using System;
using System.Threading.Tasks;
using ImageMagick;

namespace PictureViewer.Helper
{
    public static class VideoToGifHelper
    {
        /// <summary>
        /// 视频转GIF。帧由 Magick.NET 读取（视频格式需本机有 ffmpeg）；失败返回 false。
        /// </summary>
        public static Task<bool> ConvertToGif(string videoPath, string gifPath, int fps)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (var frames = new MagickImageCollection(videoPath))
                    {
                        // The delay per frame uses integer division: fps 25 gives 4 hundredths and
                        // fps 30 gives 3.
                        foreach (var frame in frames)
                        {
                            // AnimationDelay is in hundredths of a second.
                            frame.AnimationDelay = (uint)(100 / fps);
                        }

                        frames.Write(gifPath, MagickFormat.Gif);
                    }

                    return true;
                }
                catch (Exception)
                {
                    // Every exception, including division by zero when fps is 0, ends as false.
                    return false;
                }
            });
        }
    }
}
