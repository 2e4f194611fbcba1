/*
 * Holds one printable design: its images, layout style, canvas and paper size, ID photo style,
 * watermark settings, and the front and back images used in ID card mode. DesignUiHelper builds
 * the page control that renders it, DesignControl, from this model. That control is rebuilt as a
 * new instance whenever the layout style, canvas size or ID photo style is set.
 * UpdateImageSourceCommand lets the user pick a file for the front or back side, after which
 * ImageUpdatded is raised.
 */
using GalaSoft.MvvmLight.Command;
using Torlavex.UI.Mvvm;
using PictureViewer.Function.PrintDesign.Helper;
using PictureViewer.Helper;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using System;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PictureViewer.Function.PrintDesign.Model
{
    public class PrintDesignModel : UIVm
    {
        /// <summary>
        /// A public field rather than a property. FirstImage and IdCardInit both read its first
        /// entry.
        /// </summary>
        public ObservableCollection<ImageSource> ImageSourceList = new ObservableCollection<ImageSource>();

        private int index;
        private ImageLayoutStyle imageLayoutStyle;
        private Size canvasSize;
        private PaperSize paperSize;
        private IdPhotoStyleModel idPhotoStyle;

        //证件照 正反面
        private ImageSource frontImage;
        private ImageSource backImage;

        public PrintDesignModel()
        {
            // Runs before any property is assigned, so the first control is built from the default
            // layout style. Setting properties afterwards, for example through an object
            // initializer, builds it again.
            DesignControl = DesignUiHelper.GenerateDesignControl(this);

            UpdateImageSourceCommand = new RelayCommand<object>(UpdateImageSource);
        }

        public int Index
        {
            get => index;
            set
            {
                index = value;
                OnPropertiesChanged(nameof(Index));
            }
        }

        public UIElement DesignControl { get; set; }

        public ImageSource FirstImage
        {
            get
            {
                // Evaluated on each read; null when the list is empty.
                return ImageSourceList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Get-only with no assignment here, so it keeps the default int value.
        /// </summary>
        public int MaxImageCount { get; }

        public ImageLayoutStyle ImageLayoutStyle
        {
            get => imageLayoutStyle;
            set
            {
                imageLayoutStyle = value;
                OnPropertyChanged(nameof(ImageLayoutStyle));
                // Rebuilds DesignControl because a different style can map to a different page
                // control type.
                UpdateDesignControl();
            }
        }

        public Size CanvasSize
        {
            get => canvasSize;
            set
            {
                canvasSize = value;
                OnPropertiesChanged(nameof(CanvasSize));
                UpdateDesignControl();
            }
        }

        public PaperSize PaperSize
        {
            get => paperSize;
            set
            {
                // Unlike CanvasSize, setting the paper size does not rebuild DesignControl.
                paperSize = value;
                OnPropertiesChanged(nameof(PaperSize));
            }
        }

        public IdPhotoStyleModel IdPhotoStyle
        {
            get => idPhotoStyle;
            set
            {
                idPhotoStyle = value;
                OnPropertiesChanged(nameof(IdPhotoStyle));
                UpdateDesignControl();
            }
        }

        public void UpdateDesignControl()
        {
            // Always a new instance. The change notification lets bindings pick up the
            // replacement.
            DesignControl = DesignUiHelper.GenerateDesignControl(this);
            OnPropertiesChanged(nameof(DesignControl));
        }

        #region 打印水印

        /// <summary>
        /// On by default. The other watermark fields below also start with fixed defaults: -30
        /// degree rotation, size 20, spacing 300 by 100, opacity 0.25.
        /// </summary>
        private bool isWaterMarkOn = true;
        /// <summary>
        /// 是否打印水印
        /// </summary>
        public bool IsWaterMarkOn
        {
            get { return isWaterMarkOn; }
            set
            {
                isWaterMarkOn = value;
                OnPropertiesChanged(nameof(IsWaterMarkOn));
            }
        }

        private string waterMarkText = "本复印件仅用于办理XXXX业务";
        /// <summary>
        /// 水印文字内容
        /// </summary>
        public string WaterMarkText
        {
            get { return waterMarkText; }
            set
            {
                waterMarkText = value;
                OnPropertiesChanged(nameof(WaterMarkText));
            }
        }

        private double waterMarkRotationAngle = -30;
        /// <summary>
        /// 水印文字旋转角度
        /// </summary>
        public double WaterMarkRotationAngle
        {
            get { return waterMarkRotationAngle; }
            set
            {
                waterMarkRotationAngle = value;
                OnPropertiesChanged(nameof(WaterMarkRotationAngle));
            }
        }

        private double waterMarkFontSize = 20;
        /// <summary>
        /// 水印文字的大小
        /// </summary>
        public double WaterMarkFontSize
        {
            get { return waterMarkFontSize; }
            set
            {
                waterMarkFontSize = value;
                OnPropertiesChanged(nameof(WaterMarkFontSize));
            }
        }

        private double waterMarkHorizontalSpacing = 300;
        /// <summary>
        /// 水印水平方向间距
        /// </summary>
        public double WaterMarkHorizontalSpacing
        {
            get { return waterMarkHorizontalSpacing; }
            set
            {
                waterMarkHorizontalSpacing = value;
                OnPropertiesChanged(nameof(WaterMarkHorizontalSpacing));
            }
        }

        private double waterMarkVerticalSpacing = 100;
        /// <summary>
        /// 水印垂直方向间距
        /// </summary>
        public double WaterMarkVerticalSpacing
        {
            get { return waterMarkVerticalSpacing; }
            set
            {
                waterMarkVerticalSpacing = value;
                OnPropertiesChanged(nameof(WaterMarkVerticalSpacing));
            }
        }

        private double waterMarkOpacity = 0.25;
        /// <summary>
        /// 水印文字透明度
        /// </summary>
        public double WaterMarkOpacity
        {
            get { return waterMarkOpacity; }
            set
            {
                waterMarkOpacity = value;
                OnPropertiesChanged(nameof(WaterMarkOpacity));
            }
        }

        #endregion

        /// <summary>
        /// 正面图片，仅用于证件照模式
        /// </summary>
        public ImageSource FrontImage
        {
            get { return frontImage; }
            set
            {
                frontImage = value;
                OnPropertiesChanged(nameof(FrontImage));
            }
        }

        /// <summary>
        /// 背面图片，仅用于证件照模式
        /// </summary>
        public ImageSource BackImage
        {
            get { return backImage; }
            set
            {
                backImage = value;
                OnPropertiesChanged(nameof(BackImage));
            }
        }

        public ICommand UpdateImageSourceCommand { get; set; }

        public void IdCardInit()
        {
            // Only the front side is filled, from a clone of the first list image. BackImage is
            // left unchanged.
            FrontImage = ImageSourceHelper.CloneImage(ImageSourceList.FirstOrDefault());
        }
        /// <summary>
        /// Raised after a side's image is replaced. The sender is the string "front" or "back", not
        /// this model.
        /// </summary>
        public event EventHandler ImageUpdatded;

        private void UpdateImageSource(object parameter)
        {
            // A null parameter becomes empty, which matches neither side, so the dialog still
            // opens but no image changes.
            string side = parameter?.ToString();
            if (string.IsNullOrEmpty(side))
            {
                side = "";
            }

            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
            op.Title = LanguageHelper.GetValue("SelectPicture");
            // Builds a single filter entry by prefixing each associated extension with * and
            // joining them with semicolons.
            op.Filter = "Image File|*" + string.Join(";*", SetAssoicateService.extension);
            op.FilterIndex = 1;
            // Single selection, so the loop below runs at most once.
            op.Multiselect = false;
            op.RestoreDirectory = true;
            if (op.ShowDialog() == true)
            {
                foreach (var f in op.FileNames)
                {
                    // The comparison is case-sensitive, and only "back" and "front" have any
                    // effect.
                    if (side.Equals("back"))
                    {
                        BackImage = ImageSourceHelper.GetImageSourceFromPath(f);
                        ImageUpdatded?.Invoke("back", new EventArgs());
                    }
                    else if (side.Equals("front"))
                    {
                        FrontImage = ImageSourceHelper.GetImageSourceFromPath(f);
                        ImageUpdatded?.Invoke("front", new EventArgs());
                    }
                }
            }
        }
    }
}
