// Stand-in for AnimatedImage.Wpf: plays the frames of an animated GIF on an Image with a timer.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace AnimatedImage.Wpf
{
    public static class ImageBehavior
    {
        private static readonly DependencyProperty TimerProperty =
            DependencyProperty.RegisterAttached("Timer", typeof(DispatcherTimer), typeof(ImageBehavior));

        /// <summary>
        /// Shows the frames of <paramref name="source"/> one after another (100 ms each); null stops
        /// the playback and leaves the Image's source to the caller.
        /// </summary>
        public static void SetAnimatedSource(Image image, BitmapImage source)
        {
            (image.GetValue(TimerProperty) as DispatcherTimer)?.Stop();
            image.ClearValue(TimerProperty);
            if (source?.UriSource == null)
            {
                return;
            }
            var decoder = new GifBitmapDecoder(source.UriSource, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            image.Source = decoder.Frames[0];
            if (decoder.Frames.Count < 2)
            {
                return;
            }
            var index = 0;
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            timer.Tick += (s, e) =>
            {
                index = (index + 1) % decoder.Frames.Count;
                image.Source = decoder.Frames[index];
            };
            image.SetValue(TimerProperty, timer);
            timer.Start();
        }
    }
}
