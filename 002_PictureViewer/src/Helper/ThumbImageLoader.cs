/*
 * Builds thumbnails off the UI thread for images callers mark as visible. Callers add paths to
 * _activeItems under its lock, enqueue items and call StartThumbnailProcessor; one pool task
 * drains the queue, skips inactive items, loads each path once into _cache and sets
 * ThumbnailSource through the dispatcher. CleanupCache drops entries whose paths are no longer
 * active.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using ImageMagick;
using PictureViewer.Models;

namespace PictureViewer.Helper
{
    /// <summary>
    /// 缩略图后台加载：只为当前可见（_activeItems）的图片生成缩略图，并缓存；不可见的缓存被清理。
    /// </summary>
    public static class ThumbImageLoader
    {
        /// <summary>
        /// Thumbnail fits the image inside a 120 by 120 box and keeps its shape, so 4000 x 3000
        /// becomes 120 x 90.
        /// </summary>
        private const int ThumbnailSize = 120;

        public static readonly ConcurrentQueue<ImageInfoModel> _thumbnailQueue = new ConcurrentQueue<ImageInfoModel>();

        /// <summary>
        /// HashSet is not thread-safe, so every read here locks on the set itself, and writers
        /// elsewhere must take the same lock.
        /// </summary>
        public static readonly HashSet<string> _activeItems = new HashSet<string>();

        private static readonly ConcurrentDictionary<string, ImageSource> _cache = new ConcurrentDictionary<string, ImageSource>();

        private static Task _processor = Task.CompletedTask;

        public static void StartThumbnailProcessor()
        {
            if (!_processor.IsCompleted)
            {
                return;
            }
            _processor = Task.Run(() =>
            {
                while (_thumbnailQueue.TryDequeue(out var item))
                {
                    bool active;
                    lock (_activeItems)
                    {
                        active = _activeItems.Contains(item.ImageFile);
                    }
                    if (!active)
                    {
                        continue;
                    }
                    // A load that fails is cached as null, so that path is not retried until
                    // CleanupCache removes it.
                    var thumbnail = _cache.GetOrAdd(item.ImageFile, LoadThumbnail);
                    if (thumbnail != null)
                    {
                        Application.Current?.Dispatcher.Invoke(() => item.ThumbnailSource = thumbnail);
                    }
                }
            });
        }

        public static void CleanupCache()
        {
            foreach (var path in _cache.Keys.ToList())
            {
                bool active;
                lock (_activeItems)
                {
                    active = _activeItems.Contains(path);
                }
                if (!active)
                {
                    _cache.TryRemove(path, out _);
                }
            }
        }

        private static ImageSource LoadThumbnail(string path)
        {
            try
            {
                using var image = new MagickImage(path);
                image.Thumbnail(ThumbnailSize, ThumbnailSize);
                var source = image.ToBitmapSource();
                // The bitmap is frozen so that, although it is built on the pool thread, the UI
                // thread can use it.
                source.Freeze();
                return source;
            }
            catch (MagickException)
            {
                return null;
            }
        }
    }
}
