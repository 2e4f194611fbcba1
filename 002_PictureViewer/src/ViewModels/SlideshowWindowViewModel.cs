/*
 * Drives a slideshow window. Starting from one image path, it gathers the image files in the same
 * folder, shows the starting image and advances through the list on a DispatcherTimer, wrapping at
 * both ends. Images are decoded with Magick.NET and exposed as ShowImage together with their pixel
 * size. Every switch goes through SwitchImage, which chooses no effect, a fade or a horizontal
 * push by comparing CurrentAnimation with the localized effect names. The two animated effects
 * pause the timer and use its Tag to resume it when the animation ends. The view must run
 * LoadedCommand to hand over its Image element before Fade or Push is chosen, because both effects
 * animate that element directly.
 */
using ImageMagick;
using Torlavex.UI.Mvvm;
using PictureViewer.Tool.Help;
using PictureViewer.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
namespace PictureViewer.ViewModels
{
    public class SlideshowWindowViewModel : UIVm
    {
        /// <summary>
        /// Fires every Seconds seconds to move to the next image. While an effect holds it stopped,
        /// its Tag carries the "AnimationStop" marker.
        /// </summary>
        private DispatcherTimer timer;
        private readonly string currentImagePath;
        /// <summary>
        /// Position of the shown image in fileImagePath; GetNextItem and GetPreviousItem update it
        /// before returning a path.
        /// </summary>
        private int fileIdex = 0;
        #region 属性

        public Image SlideshowImage { get; set; }

        private ImageSource showImage;
        public ImageSource ShowImage
        {
            get => showImage;
            set => SetValue(ref showImage, value);
        }

        /// <summary>
        /// 图片宽
        /// </summary>
        private double imageWidth;

        public double ImageWidth
        {
            get => imageWidth;
            set => SetValue(ref imageWidth, value);
        }

        /// <summary>
        /// 图片高
        /// </summary>
        private double imageHeight;

        public double ImageHeight
        {
            get => imageHeight;
            set => SetValue(ref imageHeight, value);
        }
        /// <summary>
        /// 播放状态, 暂停/开始
        /// </summary>
        private bool isPlaying;

        public bool IsPlaying
        {
            get => isPlaying;
            set => SetValue(ref isPlaying, value);
        }
        /// <summary>
        /// Search patterns for Directory.GetFiles, one call per pattern. Results are appended in
        /// this pattern order, not sorted by file name.
        /// </summary>
        private string[] suffix = {"*.APNG", "*.ART", "*.BPG", "*.BRF", "*.CMYK", "*.CMYKA", "*.CUBE",
             "*.CUR", "*.CUT", "*.DCM", "*.DDS", "*.EXR", "*.GIF", "*.GRAY", "*.HDR", "*.ICO", "*.JNG", "*.JP2", "*.JFIF",
             "*.JPT", "*.J2C", "*.J2K", "*.JPEG", "*.JPG", "*.ORF", "*.ORA", "*.PAM", "*.WEBP", "*.BMP", "*.PCX", "*.TIF",
             "*.TGA", "*.EXIF", "*.FPX", "*.SVG", "*.PSD","*.PNG", "*.CDR", "*.PCD", "*.DXF", "*.UFO", "*.EPS", "*.AI", "*.HDRI",
             "*.WMF", "*.FLIC", "*.EMF" ,"*.AVIF"};
        private List<string> fileImagePath = new List<string>();
        /// <summary>
        /// Interval in seconds, kept between 1 and 20 by ChangeSecond; 3 is the interval the timer
        /// starts with.
        /// </summary>
        private int seconds = 3;

        public int Seconds
        {
            get => seconds;
            set => SetValue(ref seconds, value);
        }

       
        /// <summary>
        /// Holds a localized effect name. SwitchImage compares it with LanguageHelper values, so it
        /// must match an AnimationList entry exactly, or switching falls back to no effect.
        /// </summary>
        private string currentAnimation = LanguageHelper.GetValue("NoEffect");

        public string CurrentAnimation
        {
            get => currentAnimation;
            set => SetValue(ref currentAnimation, value);
        }




        private ObservableCollection<string> animationList;
        public ObservableCollection<string> AnimationList
        {
            get => animationList;
            set => SetValue(ref animationList, value);
        }
        #endregion 属性

        #region 命令
        /// <summary>
        /// 播放/暂停
        /// </summary>
        public ICommand PlayOrPauseCommand { get; private set; }
        /// <summary>
        /// 下一张图片
        /// </summary>
        public ICommand PreviewNextCommand { get; private set; }
        /// <summary>
        ///  预览上一张
        /// </summary>
        public ICommand PreviewPreviousCommand { get; private set; }
        /// <summary>
        ///  更换时间
        /// </summary>
        public ICommand ChangeSecondCommand { get; private set; }

        public ICommand LoadedCommand { get; private set; }

        #endregion 命令

        /// <summary>
        /// Init runs before the timer exists and while CurrentAnimation is still the no-effect
        /// name, so the first image loads directly, with no animation and no timer access. The
        /// timer then starts at once, so playback begins without a click.
        /// </summary>
        public SlideshowWindowViewModel(string currentImagePath)
        {
            this.PlayOrPauseCommand = new UICommand(this.PlayOrPause);
            this.PreviewNextCommand = new UICommand(this.PreviewNextCommandHandler);
            this.PreviewPreviousCommand = new UICommand(this.PreviewPreviousCommandHandler);
            this.ChangeSecondCommand = new UICommand<string>(this.ChangeSecond);
            this.LoadedCommand = new UICommand<SlideshowWindow>(OnLoaded);
            this.currentImagePath = currentImagePath;
            this.Init();
            this.InItAnimation();
            this.timer = new DispatcherTimer();
            this.timer.Interval = TimeSpan.FromSeconds(Seconds);
            this.timer.Tick += this.Timer_Tick;
            this.timer.Start();
        }

        /// <summary>
        /// Stores the window's Image element that Fade and Push animate; until this runs,
        /// SlideshowImage is null.
        /// </summary>
        private void OnLoaded(SlideshowWindow slideshowWindow)
        {
            SlideshowImage = slideshowWindow.showImage;
        }
        /// <summary>
        /// 修改轮播间隔时间
        /// </summary>
        /// <param name="opation"></param>
        private void ChangeSecond(string opation)
        {
            // Any option other than "Add" decrements. Example: at 20, Add returns with no change;
            // at 5, a decrement gives 4 and the timer interval becomes 4 seconds.
            if (opation.Equals("Add"))
            {
                if (Seconds >= 20)
                {
                    return;
                }
                Seconds += 1;
            }
            else
            {
                if (Seconds <= 1)
                {
                    return;
                }
                Seconds -= 1;
            }
            this.ChangeTimerInterval(Seconds);
        }
        /// <summary>
        /// 播放/暂停
        /// </summary>
        private void PlayOrPause()
        {
            if (IsPlaying)
            {
                // A running Fade or Push must not restart the timer when it completes.
                this.timer.Tag = null;
                this.timer.Stop();
                return;
            }
            // Resuming does not switch the image at once; the next image comes after one full
            // interval.
            this.timer.Start();
        }
        /// <summary>
        /// Only the starting file's own folder is searched, not subfolders. If the starting path is
        /// not among the found paths, IndexOf gives -1, and the next step then moves to index 0.
        /// </summary>
        private void Init()
        {
            SwitchImage(currentImagePath);
            var path = Path.GetDirectoryName(currentImagePath);
            var list = new List<string>();
            foreach (var item in suffix)
            {
                var fileArray = Directory.GetFiles(path, item, SearchOption.TopDirectoryOnly);
                list.AddRange(fileArray);
            }
            // A starting file of an unlisted type, alone in its folder, is played by itself.
            if (list.Count == 0)
            {
                list.Add(currentImagePath);
            }
            fileImagePath = list;
            fileIdex = fileImagePath.IndexOf(currentImagePath);
        }
        private void InItAnimation()
        {
            AnimationList = new ObservableCollection<string>{ LanguageHelper.GetValue("NoEffect"), LanguageHelper.GetValue("Fade"), LanguageHelper.GetValue("Push") };
        }
        /// <summary>
        /// 更改轮播时间
        /// </summary>
        /// <param name="seconds"></param>
        private void ChangeTimerInterval(int seconds)
        {
            if (this.timer == null)
            {
                return;
            }
            this.timer.Interval = TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// 更换图片
        /// </summary>
        /// <param name="filePath"></param>
        private void ChangeImage(string filePath)
        {
            // An unreadable image raises MagickException, which is ignored, so the previous image
            // and its size stay on screen. The MagickImage is disposed once the bitmap and
            // dimensions have been taken from it.
            try
            {
                using (var image = new MagickImage(filePath))
                {
                    this.ShowImage = image.ToBitmapSource();
                    this.ImageWidth = image.Width;
                    this.ImageHeight = image.Height;
                }
            }
            catch (MagickException)
            {
            }
        }

        /// <summary>
        /// 计时器触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Timer ticks and the Next command share this path, so a tick also plays the chosen
            // effect.
            this.PreviewNextCommandHandler();
        }

        /// <summary>
        /// 预览下一张
        /// </summary>
        private void PreviewNextCommandHandler()
        {
            var filePath = this.GetNextItem(this.fileImagePath);
            SwitchImage(filePath);
        }

        /// <summary>
        ///  预览上一张
        /// </summary>
        private void PreviewPreviousCommandHandler()
        {
            var filePath = this.GetPreviousItem(this.fileImagePath);
            SwitchImage(filePath);
        }
        /// <summary>
        /// 获取上一张图片
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public string GetPreviousItem(List<string> list)
        {
            var paths = list.ToArray();
            // With three files, index 0 wraps to 2. Init leaves at least one path in the list.
            if (this.fileIdex > 0)
            {
                this.fileIdex--;
                return paths[this.fileIdex];
            }
            this.fileIdex = list.Count - 1;
            return paths[this.fileIdex];

        }
        /// <summary>
        /// 获取下一张图片
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public string GetNextItem(List<string> list)
        {
            var paths = list.ToArray();
            // With three files, index 2 wraps to 0.
            if (this.fileIdex < paths.Length - 1)
            {
                this.fileIdex++;
                return paths[this.fileIdex];
            }
            this.fileIdex = 0;
            return paths[this.fileIdex];
        }


        /// <summary>
        /// 切换图片
        /// </summary>
        /// <param name="filePath"></param>
        private void SwitchImage(string filePath)
        {
            // The effect names are fetched afresh for each comparison, and a name that matches
            // none of them takes the plain path.
            if (CurrentAnimation.Equals(LanguageHelper.GetValue("NoEffect")))
            {
                this.ApplyNoneEffect(filePath);
            }
            else if (CurrentAnimation.Equals(LanguageHelper.GetValue("Fade")))
            {
                this.ApplyFadeEffect(filePath);
            }
            else if (CurrentAnimation.Equals(LanguageHelper.GetValue("Push")))
            {
                this.ApplyPushEffect(filePath);
            }
            else
            {
                this.ApplyNoneEffect(filePath);
            }
        }

        private void ApplyNoneEffect(string filePath)
        {
            this.ChangeImage(filePath);
        }

        private void ApplyFadeEffect(string filePath)
        {
            // The timer is stopped only if it was running, and the marker records that. The end of
            // the animation therefore restarts the timer only for a running slideshow, and a
            // paused one stays paused.
            if (this.timer.IsEnabled)
            {
                this.timer.Tag = "AnimationStop";
                this.timer.Stop();
            }

            // Half a second out and half a second in, with the image swapped at the midpoint while
            // it is fully transparent. Because the timer restarts only after the fade-in, a
            // 3-second interval gives about 4 seconds between image changes.
            var fadeOut = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(.5));
            var fadeIn = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(.5));

            fadeOut.Completed += (s, e) =>
            {
                this.ChangeImage(filePath);
                this.SlideshowImage.BeginAnimation(UIElement.OpacityProperty, fadeIn);
            };
            fadeIn.Completed += (s, e) =>
            {
                if (this.timer.Tag != null && this.timer.Tag.Equals("AnimationStop"))
                {
                    this.timer.Tag = null;
                    this.timer.Start();
                }
            };

            this.SlideshowImage.BeginAnimation(UIElement.OpacityProperty, fadeOut);
        }

        private void ApplyPushEffect(string filePath)
        {
            if (this.timer.IsEnabled)
            {
                this.timer.Tag = "AnimationStop";
                this.timer.Stop();
            }

            // A fresh transform replaces any earlier one each time, so every push starts from
            // offset 0.
            var translateTransform = new TranslateTransform();
            this.SlideshowImage.RenderTransform = translateTransform;

            // Example: with an ActualWidth of 800, the old image slides from 0 to -800, the new
            // image is loaded, then it slides in from 800 back to 0. The width is read once here,
            // before the new image is loaded.
            var pushOut = new DoubleAnimation(0, -this.SlideshowImage.ActualWidth, TimeSpan.FromSeconds(.5));
            var pushIn = new DoubleAnimation(this.SlideshowImage.ActualWidth, 0, TimeSpan.FromSeconds(.5));

            pushOut.Completed += (s, e) =>
            {
                this.ChangeImage(filePath);
                translateTransform.BeginAnimation(TranslateTransform.XProperty, pushIn);
            };
            pushIn.Completed += (s, e) =>
            {
                if (this.timer.Tag != null && this.timer.Tag.Equals("AnimationStop"))
                {
                    this.timer.Tag = null;
                    this.timer.Start();
                }
            };

            translateTransform.BeginAnimation(TranslateTransform.XProperty, pushOut);
        }
    }
}
