/*
 * View model for an image-editing page that keeps two ImageMagick images: a base image loaded from
 * a file path on navigation, and a working copy rebuilt from that base after every edit. Geometry
 * commands (flip, rotate, resize) change the base in place. The text, draw and crop modes stage
 * their changes on the view and merge them into the base when the mode is exited. Each rebuild
 * clones the base, applies the brightness, contrast, saturation, hue and filter settings, and
 * publishes the bitmap and pixel size for binding. Replace and Save As write the working copy;
 * they need a logged-in VIP account, and a stored counter tracks the saves that are left.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using HandyControl.Controls;
using ImageMagick;
using PictureViewer.Analysis;
using PictureViewer.Controls;
using PictureViewer.Enums;
using PictureViewer.Helper;
using PictureViewer.Interfaces;
using PictureViewer.Navigation;
using PictureViewer.EditPicture.Service;
using PictureViewer.Tool.Help;
using PictureViewer.View;
using Dialog = HandyControl.Controls.Dialog;
using DialogExtension = HandyControl.Tools.Extension.DialogExtension;
using Torlavex.AppBase;
using PictureViewer.Filter;
using Torlavex.UI.Mvvm;
using HandyControl.Tools.Extension;
using Microsoft.Win32;
using Torlavex.AppBase.Pay;
using Point = System.Windows.Point;



namespace PictureViewer.ViewModels
{
    public class EditViewModel : UIVm, INavigatableModel, IDisposable
    {

        #region piter

        /// <summary>
        /// Text items added by TextCommand while text mode is on. ApplyTextModify only checks that
        /// this is non-empty; the pixels it merges come from the layer service. Exiting text mode
        /// clears the list after the merge.
        /// </summary>
        public ObservableCollection<TextModel> TextModels { get; set; } = new ObservableCollection<TextModel>();

        #region Properties
        /// <summary>
        /// Returns the same readonly stroke collection every time, so ink bound to it and the Count
        /// check in ApplyDrawModify see the same strokes.
        /// </summary>
        public StrokeCollection DrawData =>_strokes ; 
        /// <summary>
        /// A new object is built on each read from the StrokeBrush color, with StrokeSize as both
        /// width and height, so a size of 3 gives a 3x3 pen tip. The StrokeSize and StrokeBrush
        /// setters raise a change for this property so bound ink picks up the new pen.
        /// </summary>
        public DrawingAttributes DrawingAttribute =>new DrawingAttributes(){Color = StrokeBrush.Color, Width = StrokeSize, Height = StrokeSize};
        public string OriginalFilePath
        {
            get => _originalFilePath;
            set => SetValue(ref _originalFilePath, value);
        }

        public ImageSource ShowImageSource
        {
            get => _showImageSource;
            set => SetValue(ref _showImageSource, value);
        }

        /// <summary>
        /// Base image that every edit builds on. Geometry changes and merged layers mutate it in
        /// place, while color and filter settings never touch it, so those settings can be changed
        /// again without stacking.
        /// </summary>
        public MagickImage originalImageData
        {
            get => _originalImageData;
            set => SetValue(ref _originalImageData, value);
        }
        /// <summary>
        /// Working copy produced by ApplyColorModify. It is what gets shown and saved, and it is
        /// replaced (the old one disposed) on every rebuild. It raises no change notification.
        /// </summary>
        public MagickImage modifyImgData { get; set; }

        /// <summary>
        /// Passed unchanged to Rotate by CustomRotationCommand.
        /// </summary>
        public int RotationDegree
        {
            get => _rotationDegree;
            set => SetValue(ref _rotationDegree, value);
        }

       
        public TextModel SeletedTextMode
        {
            get => _selectedTextMode;
            set => SetValue(ref _selectedTextMode, value);
        }
        public int FontSize
        {
            get => _fontSize;
            set => SetValue(ref _fontSize, value);
        }
        public System.Windows.Media.Brush FontBrush
        {
            get => _fontBrush;
            set => SetValue(ref _fontBrush, value);
        }
        public int StrokeSize
        {
            get => _strokesSize;
            set
            {
                SetValue(ref _strokesSize, value);
                OnPropertiesChanged(nameof(DrawingAttribute));
            }
        }
        public SolidColorBrush StrokeBrush
        {
            get => _strokeBrush;
            set
            {
                SetValue(ref _strokeBrush, value);
                OnPropertiesChanged(nameof(DrawingAttribute));
            }
        }
        public bool IsDrawMode
        {
            get => _isDrawMode;
            set => SetValue(ref _isDrawMode, value);
        }
        public bool IsTextMode
        {
            get => _isTextMode;
            set => SetValue(ref _isTextMode, value);
        }
        public bool IsCropMode
        {
            get => _isCropMode;
            set => SetValue(ref _isCropMode, value);
        }
        /// <summary>
        /// The crop rectangle's size and its top-left CropPoint are given in image pixels. They are
        /// seeded on entering crop mode and truncated to integers when the crop is applied.
        /// </summary>
        public double CropSizeWidth
        {
            get => _cropSizeWidth;
            set => SetValue(ref _cropSizeWidth, value);
        }
        public double CropSizeHeight
        {
            get => _cropSizeHeight;
            set => SetValue(ref _cropSizeHeight, value);
        }

        public Point CropPoint
        {
            get => _cropPoint;
            set => SetValue(ref _cropPoint, value);
        }
        /// <summary>
        /// OutputModifyImg overwrites ImageWidth and ImageHeight after each rebuild. The same
        /// values serve as the Resize target and as the basis for the default crop rectangle.
        /// </summary>
        public int ImageWidth
        {
            get => _imageWidth;
            set => SetValue(ref _imageWidth, value);
        }
        public int ImageHeight
        {
            get => _imageHeight;
            set => SetValue(ref _imageHeight, value);
        }
        /// <summary>
        /// Zero brightness and zero contrast mean no change, and ApplyColorModify then skips
        /// BrightnessContrast.
        /// </summary>
        public double BrightnessAdjustValue
        {
            get => _brightnessAdjustValue;
            set => SetValue(ref _brightnessAdjustValue, value);
        }
        public double ContrastAdjustValue
        {
            get => _contrastAdjustValue;
            set => SetValue(ref _contrastAdjustValue, value);
        }
        /// <summary>
        /// One hundred means unchanged for both saturation and hue, and ApplyColorModify skips
        /// Modulate only while both stay at 100.
        /// </summary>
        public double SaturationAdjustValue
        {
            get => _saturationAdjustValue;
            set => SetValue(ref _saturationAdjustValue, value);
        }
        public double HueAdjustValue
        {
            get => _hueAdjustValue;
            set => SetValue(ref _hueAdjustValue, value);
        }

        #endregion

        #region Commands
        public ICommand ColorModifyCommand { get; set; }
        public ICommand FilterCommand { get; set; }

        public ICommand EnterTextModeCommand { get; set; }
        public ICommand TextCommand { get; set; }
        public ICommand ExitTextModeCommand { get; set; }


        public ICommand EnterDrawModeCommand { get; set; }
        public ICommand DrawCommand { get; set; }
        public ICommand ExitDrawModeCommand { get; set; }

        public ICommand EnterCropModeCommand { get; set; }
        public ICommand CompleteCropCommand { get; set; }

        public ICommand CancelCropCommand { get; set; }
        public ICommand ExitCropModeCommand { get; set; }


        public ICommand FilpLeftRightCommand { get; set; }
        public ICommand FilpUpDownCommad { get; set; }
        public ICommand CustomRotationCommand { get; set; }
        public ICommand Left90RotationCommand { get; set; }
        public ICommand Right90RotationCommand { get; set; }
        public ICommand ResizeCommand { get; set; }


        public ICommand FilterExampleCommand { get; set; }


        public ICommand ReplaceCommand { get; set; }
        public ICommand SaveAsCommand { get; set; }

        public ICommand ReturnCommand { get; set; }
        #endregion

        /// <summary>
        /// Local store that holds the "Residual_Times" save counter read by CheckCanSave and
        /// ConsumeCanSave.
        /// </summary>
        private Torlavex.AppBase.IStore cache { get; set; }



        #endregion

        #region field
        /// <summary>
        /// Filters are keyed by class name. A filter name passed to FilterCommand must be one of
        /// these keys, or the dictionary lookup in ApplyColorModify throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, IImageFilter> Filters = new Dictionary<string, IImageFilter>();
        private readonly INavigateService navigationService;

        private readonly StrokeCollection _strokes = new StrokeCollection();
        private string _originalFilePath;
        private ImageSource _showImageSource;
        private MagickImage _originalImageData;
        private int _rotationDegree;
        private int _strokesSize = 3;

        private SolidColorBrush _strokeBrush = Brushes.Black;
    
        private TextModel _selectedTextMode;

        private int _fontSize =14;
        private Brush _fontBrush = Brushes.Black;

        private bool _isDrawMode;
        private bool _isTextMode;
        private bool _isCropMode;
        private double _cropSizeWidth;
        private double _cropSizeHeight;
        private Point _cropPoint;
        private int _imageWidth;
        private int _imageHeight;
        private double _brightnessAdjustValue;
        private double _contrastAdjustValue;
        private double _saturationAdjustValue = 100;
        private double _hueAdjustValue = 100;
        /// <summary>
        /// The filter table is filled before any command exists that can look it up. The store is
        /// taken from the application's data manager for the save counter.
        /// </summary>
        public EditViewModel(INavigateService navigationService)
        {
            PresetFilter();

            this.navigationService = navigationService;

            ColorModifyCommand = new UICommand(AdjustCommandHandler);
            FilterCommand = new UICommand<string>(FilterCommandHandler);
            EnterDrawModeCommand = new UICommand(EnterDrawModeCommandHandler);
            ExitDrawModeCommand = new UICommand(ExitDrawModeCommandHandler);
            EnterCropModeCommand = new UICommand(EnterCropModeCommandHandler);
            ExitCropModeCommand = new UICommand(ExitCropModeCommandHandler);
            EnterTextModeCommand = new UICommand(EnterTextModeCommandHandler);
            TextCommand = new UICommand(TextCommandHandler);
            ExitTextModeCommand = new UICommand(ExitTextModeCommandHandler);

            ResizeCommand = new UICommand(ResizeCommandHandler);

            FilpLeftRightCommand = new UICommand(FilpLeftRightCommandHandler);
            FilpUpDownCommad = new UICommand(FilpUpDownCommadHandler);
            Left90RotationCommand = new UICommand(Left90RotationCommandHandler);
            Right90RotationCommand = new UICommand(Right90RotationCommandHandler);
            CustomRotationCommand = new UICommand(CustomRotationCommandHandler);

            FilterExampleCommand = new UICommand(FilterExampleCommandHandler);

            ReplaceCommand = new UICommand(ReplaceCommandHandler);
            SaveAsCommand = new UICommand(SaveAsCommandHandler);
            ReturnCommand = new UICommand(ReturnCommandHandler);

            cache = AppManager.Current.DataManager.LocalStore;
        }


        /// <summary>
        /// Runs the same release as Dispose, so the native ImageMagick buffers are freed even when
        /// Dispose is never called.
        /// </summary>
        ~EditViewModel()
        {
            Dispose();
        }

        /// <summary>
        /// Asks for one picture and writes a filtered copy of it next to the source for every
        /// registered filter. For example, photo.jpg with CartoonFilter gives
        /// photo_CartoonFilter.jpg. The editor's own images are not touched.
        /// </summary>
        private void FilterExampleCommandHandler()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = LanguageHelper.GetValue("SelectPicture");
            fileDialog.Filter = "(*.bmp, *.jpg, *.png，*.jpeg)|*.BMP;*.JPG;*.GIF;*.PNG;"; //过滤器
            fileDialog.FilterIndex = 1;
            fileDialog.Multiselect = false;
            fileDialog.RestoreDirectory = true;
            bool? open = fileDialog.ShowDialog();
            // A cancelled dialog returns false, and nothing is written.
            if (open == false)
            {
                return;
            }
            using (MagickImage originaltImageData = new MagickImage(fileDialog.FileName))
            {
                string dirName = Path.GetDirectoryName(fileDialog.FileName);
                string fileName = Path.GetFileNameWithoutExtension(fileDialog.FileName);
                string extension = Path.GetExtension(fileDialog.FileName);

                foreach (var filter in Filters)
                {
                    // Each filter gets a fresh clone of the loaded file, so the filters do not
                    // stack on one another.
                    using (MagickImage tempOriginalImageData = (MagickImage)originaltImageData.Clone())
                    {
                        filter.Value.Processing(tempOriginalImageData);

                        tempOriginalImageData.Write(Path.Combine(dirName, fileName+"_"+filter.Key+extension));
                    }


                }
            }

        }
        private void FilpLeftRightCommandHandler()
        {
            AnalysisReportHelper.Report_Flip("FlipLeftAndRight");

            // A 180-degree rotation followed by a vertical flip leaves a left-right mirror of the
            // base.
            originalImageData.Rotate(180);
            originalImageData.Flip();
            ApplyColorModify();
        }

        private void FilpUpDownCommadHandler()
        {
            // 翻转操作代码
            AnalysisReportHelper.Report_Flip("FlipUpsideDown");

            // ImageMagick's Flip mirrors top to bottom.
            originalImageData.Flip();
            ApplyColorModify();
        }

        private void Left90RotationCommandHandler()
        {
            AnalysisReportHelper.Report_Rotation("90DegreesLeft");


            // A negative angle turns the image counterclockwise. Angles that are not multiples of
            // 90, as in the custom rotation, enlarge the canvas to fit the rotated picture.
            originalImageData.Rotate(-90);
            ApplyColorModify();
        }

        private void Right90RotationCommandHandler()
        {
            AnalysisReportHelper.Report_Rotation("90DegreesRight");

            originalImageData.Rotate(90);
            ApplyColorModify();
        }

        private void CustomRotationCommandHandler()
        {
            AnalysisReportHelper.Report_Rotation("CustomRotationDegrees："+RotationDegree);

            originalImageData.Rotate(RotationDegree);
            ApplyColorModify();
        }

        private void ResizeCommandHandler()
        {
            AnalysisReportHelper.Report_Resize(ImageWidth.ToString(), ImageHeight.ToString());

            // ImageMagick keeps the aspect ratio and fits the image inside the box. A 1000x500
            // image resized to 400x400 becomes 400x200, and OutputModifyImg then writes 400 and
            // 200 back into ImageWidth and ImageHeight.
            originalImageData.Resize((uint)ImageWidth, (uint)ImageHeight);
            ApplyColorModify();
        }

        /// <summary>
        /// Null means no filter. A chosen name stays selected and is applied again to each fresh
        /// clone, so picking another filter replaces the old one instead of stacking on it.
        /// </summary>
        private string selectedFilterName = null;

        private void FilterCommandHandler(string filterName)
        {
            AnalysisReportHelper.Report_Filter(filterName);

            // Any open mode is exited first so its pending text, strokes or crop are merged into
            // the base before the rebuild.
            CheckCurrentMode();

            selectedFilterName = filterName;
            ApplyColorModify();

        }

        private void AdjustCommandHandler()
        {
            AnalysisReportHelper.Report_General("ChooseColor");

            CheckCurrentMode();

            ApplyColorModify();
        }

        private void EnterTextModeCommandHandler()
        {
            AnalysisReportHelper.Report_General("UseText");

            CheckCurrentMode();
            IsTextMode = true;
        }

        /// <summary>
        /// Adds an empty text item with the current font color and size. The view fills in its
        /// content and position.
        /// </summary>
        private void TextCommandHandler()
        {
            TextModels.Add(new TextModel()
            {
                FontColor = FontBrush,
                FontFamily = new FontFamily(""),
                Content = "",
                Size = FontSize
            });
        }

        private void ExitTextModeCommandHandler()
        {
            // The merge must run before the list is cleared, because ApplyTextModify skips the
            // merge when the list is empty.
            ApplyTextModify();

            IsTextMode = false;
            TextModels.Clear();
        }

        private void EnterCropModeCommandHandler()
        {
            AnalysisReportHelper.Report_General("ImageCropping");


            CheckCurrentMode();
            IsCropMode = true;

            // The default crop is a centered rectangle of half the width and height. For an
            // 800x600 image that is 400x300 at (200,150), with integer division on odd sizes.
            CropSizeWidth = ImageWidth / 2;
            CropSizeHeight = ImageHeight / 2;
            CropPoint = new Point(ImageWidth / 4, ImageHeight / 4);
        }

        private void ExitCropModeCommandHandler()
        {
            // The crop takes effect only on exit, using whatever rectangle the view has bound by
            // then.
            ApplyCropModify();

            IsCropMode = false;
        }

        private void EnterDrawModeCommandHandler()
        {
            AnalysisReportHelper.Report_General("PicturePainting");

            CheckCurrentMode();
            IsDrawMode = true;
        }

        private void ExitDrawModeCommandHandler()
        {
            // The strokes are merged while they still exist; they are cleared only afterwards.
            ApplyDrawModify();

            IsDrawMode = false;
            DrawData.Clear();
        }
        /// <summary>
        /// Overwrites the originally opened file with the working copy. Accounts that are not
        /// logged in or not VIP get an analytics report and the purchase page instead.
        /// </summary>
        private async void ReplaceCommandHandler()
        {
            AnalysisReportHelper.Report_General("ImageOverwriteSave");

            if (AppManager.Current.Account.IsLogin && AppManager.Current.Account.User.IsVip)
            {
                // Open modes are exited first so their pending edits are in the working copy
                // before it is written.
                CheckCurrentMode();

                bool canSave = CheckCanSave();

                if (canSave)
                {
                    modifyImgData.Write(OriginalFilePath);
                    Growl.Info(LanguageHelper.GetValue("ReplaceOK"));

                    // The allowance is counted down only after a successful write.
                    ConsumeCanSave();
                }
                else
                {
                    // When no saves are left, a yes/no prompt appears, and "yes" opens the VIP
                    // purchase dialog and waits for it to close.
                    var review = Dialog.Show<AskControl>()
                        .Initialize<AskViewModel>(v =>
                        {
                            v.Title = LanguageHelper.GetValue("CantSave");
                            v.Content = LanguageHelper.GetValue("FreeRunout");
                            v.YesButtonContent = LanguageHelper.GetValue("Yes");
                            v.NoButtonContent = LanguageHelper.GetValue("No");
                        })
                        .GetResultAsync<bool>();
                    if (await review)
                    {
                        await Dialog.Show<BuyVipView>("Main").GetResultAsync<int>();
                    }
                }
            }
            else
            {
                AnalysisReportHelper.Report_OpenVipPage("编辑保存");
                PayHelper.OpenVIP(PurchaseSetMenu.VIP, "编辑保存", Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Same account gate and allowance handling as Replace, but the user picks the target path.
        /// </summary>
        private async void SaveAsCommandHandler()
        {
            AnalysisReportHelper.Report_General("SavingImageAs");


            if (AppManager.Current.Account.IsLogin && AppManager.Current.Account.User.IsVip)
            {
                CheckCurrentMode();
                bool canSave = CheckCanSave();
                if (canSave)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.AddExtension = true;

                    saveFileDialog.Filter =
                        "(JPEG)|*.JPEG;|(JPG)|*.JPG;|(WEBP)|*.WEBP;|(BMP)|*.BMP:|(GIF)|*.GIF;|(PNG)|*.PNG;";
                    // The default extension is taken from the opened file.
                    saveFileDialog.DefaultExt = Path.GetExtension(OriginalFilePath);

                    // The file is written and the allowance counted down only when the dialog is
                    // confirmed.
                    if (saveFileDialog.ShowDialog().GetValueOrDefault())
                    {
                        modifyImgData.Write(saveFileDialog.FileName);
                        Growl.Info(LanguageHelper.GetValue("SaveAsOK"));

                        ConsumeCanSave();
                    }
                }
                else
                {
                    var review = Dialog.Show<AskControl>()
                        .Initialize<AskViewModel>(v =>
                        {
                            v.Title = LanguageHelper.GetValue("CantSave");
                            v.Content = LanguageHelper.GetValue("FreeRunout");
                            v.YesButtonContent = LanguageHelper.GetValue("Yes");
                            v.NoButtonContent = LanguageHelper.GetValue("No");
                        })
                        .GetResultAsync<bool>();
                    if (await review)
                    {
                        await Dialog.Show<BuyVipView>("Main").GetResultAsync<int>();
                    }
                }
            }
            else
            {
                AnalysisReportHelper.Report_OpenVipPage("另存为");
                PayHelper.OpenVIP(PurchaseSetMenu.VIP, "另存为", Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Goes back to the display view. The images are not released here.
        /// </summary>
        private void ReturnCommandHandler()
        {
            navigationService.NavigateTo("PictureViewer.View.DisplayImageView");
        }
        #endregion

        #region PrivateMethod


        /// <summary>
        /// Keys come from nameof, so each key equals the filter's class name. Dictionary.Add throws
        /// on a duplicate key, so this must run only once per instance; the constructor is its only
        /// caller here.
        /// </summary>
        private void PresetFilter()
        {
            Filters.Add(nameof(CartoonFilter), new CartoonFilter());
            Filters.Add(nameof(BlackWhiteFilter), new BlackWhiteFilter());

            Filters.Add(nameof(BrightnessFilter), new BrightnessFilter());
            Filters.Add(nameof(ColorfulFilter), new ColorfulFilter());
            Filters.Add(nameof(NaturalFilter), new NaturalFilter());
            Filters.Add(nameof(NostalgicFilter), new NostalgicFilter());
            Filters.Add(nameof(OilPaintFilter), new OilPaintFilter());
            Filters.Add(nameof(OldMovieFilter), new OldMovieFilter());
            Filters.Add(nameof(PolaroidFilter), new PolaroidFilter());
            Filters.Add(nameof(SketchFilter), new SketchFilter());
        }

        /// <summary>
        /// Exits any active mode in the fixed order crop, text, draw, and each exit merges that
        /// mode's pending change. The enter handlers call this first, so normally no more than one
        /// mode is on.
        /// </summary>
        private void CheckCurrentMode()
        {
            if (IsCropMode)
            {
                ExitCropModeCommandHandler();
            }

            if (IsTextMode)
            {
                ExitTextModeCommandHandler();
            }

            if (IsDrawMode)
            {
                ExitDrawModeCommandHandler();
            }
        }

        /// <summary>
        /// Converts the working copy to a WPF bitmap for display and copies its pixel size into
        /// ImageWidth and ImageHeight.
        /// </summary>
        private void OutputModifyImg()
        {
            ShowImageSource = modifyImgData.ToBitmapSource();
            ImageWidth = (int)modifyImgData.Width;
            ImageHeight = (int)modifyImgData.Height;
        }

        /// <summary>
        /// Always starts from a clone of the base, so slider values act as absolute settings and
        /// are never applied on top of an earlier result. The base must already be loaded by
        /// OnNavigated, or Clone is called on null.
        /// </summary>
        private void ApplyColorModify()
        {
            if (modifyImgData != null)
            {
                modifyImgData.Dispose();
                modifyImgData = null;
            }

            modifyImgData = (MagickImage)originalImageData.Clone();


            // A value of 20 becomes Percentage(20), and BrightnessContrast raises brightness by
            // that percentage.
            if (BrightnessAdjustValue != 0 || ContrastAdjustValue != 0)
            {
                modifyImgData.BrightnessContrast(new Percentage(BrightnessAdjustValue),
                    new Percentage(ContrastAdjustValue));
            }

            if (SaturationAdjustValue != 100 || HueAdjustValue != 100)
            {
                // Lightness stays at 100 percent. A saturation of 150 with a hue of 100 yields
                // Modulate(100, 150, 100), which boosts saturation by half and leaves the hue
                // unrotated.
                modifyImgData.Modulate(new Percentage(100), new Percentage(SaturationAdjustValue),
                    new Percentage(HueAdjustValue));
            }

            // The filter runs last, on top of the color adjustments.
            if (selectedFilterName != null)
            {
                Filters[selectedFilterName].Processing(modifyImgData);
            }

            OutputModifyImg();
        }

        /// <summary>
        /// The layer service renders the text overlay to a bitmap. It is encoded as PNG in memory
        /// so ImageMagick can read it with its transparency, then laid Over the base at the
        /// top-left corner before the rebuild.
        /// </summary>
        private void ApplyTextModify()
        {
            if (TextModels.Count > 0)
            {
                var bitmapSource = EditLayerService.Instance.TextLayerImageSource();

                PngBitmapEncoder encoder=new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

                using (MemoryStream stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    // The encoder leaves the stream at its end, so it must be rewound or
                    // ImageMagick would read no data.
                    stream.Position = 0;
                    using (MagickImage textImage = new MagickImage(stream))
                    {
                        originalImageData.Composite(textImage, CompositeOperator.Over);
                    }
                }


                ApplyColorModify();
            }
        }

        /// <summary>
        /// The crop runs only when the rectangle's size differs from the current image size. A
        /// full-size rectangle is skipped whatever CropPoint holds.
        /// </summary>
        private void ApplyCropModify()
        {
            if (CropSizeWidth != ImageWidth || CropSizeHeight != ImageHeight)
            {
                originalImageData.Crop(
                    new MagickGeometry((int)CropPoint.X, (int)CropPoint.Y, (uint)CropSizeWidth, (uint)CropSizeHeight),
                    Gravity.Undefined);
                // Crop leaves a virtual page offset on the image, and ResetPage clears it so later
                // composites and output start at the origin.
                originalImageData.ResetPage();

                ApplyColorModify();
            }
        }

        /// <summary>
        /// Same PNG round trip as the text merge, with the ink layer taken from the layer service
        /// and laid Over the base.
        /// </summary>
        private void ApplyDrawModify()
        {
            if (DrawData.Count > 0)
            {
                var bitmapSource = EditLayerService.Instance.DrawLayerImageSource();

                PngBitmapEncoder encoder=new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

                using (MemoryStream stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    stream.Position = 0;
                    using (MagickImage drawImage = new MagickImage(stream))
                    {
                        originalImageData.Composite(drawImage, CompositeOperator.Over);
                    }
                }
                ApplyColorModify();
            }
        }

        /// <summary>
        /// VIP accounts always pass. Otherwise a positive counter allows the save, and an
        /// unparsable counter or one at zero refuses it. A missing counter is set to 2 and this
        /// first call is allowed. Together with ConsumeCanSave: the first save sets 2 then drops it
        /// to 1, the second drops it to 0, and the third is refused.
        /// </summary>
        private bool CheckCanSave()
        {
            if (AppManager.Current.Account.IsLogin && AppManager.Current.Account.User.IsVip)
                return true;

            string Residual_TimesStr = cache.Get<string>("Residual_Times");

            if (!string.IsNullOrEmpty(Residual_TimesStr))
            {
                int Residual_Times;
                if (int.TryParse(Residual_TimesStr, out Residual_Times) && Residual_Times > 0)
                {
                    return true;
                }
                else
                {
                    
                    return false;
                }
            }
            else
            {
                cache.Set<string>("Residual_Times", 2.ToString());
                //初次打开
                return true;
            }
        }

        /// <summary>
        /// Counts down by one only when the stored counter parses to a positive number, so it never
        /// goes below zero. VIP accounts leave it untouched.
        /// </summary>
        private void ConsumeCanSave()
        {
            if (AppManager.Current.Account.IsLogin && AppManager.Current.Account.User.IsVip)
                return;

            string Residual_TimesStr = cache.Get<string>("Residual_Times");

            int Residual_Times;
            if (!string.IsNullOrEmpty(Residual_TimesStr) &&
                int.TryParse(Residual_TimesStr, out Residual_Times) && Residual_Times>0)
            {
                cache.Set("Residual_Times", (--Residual_Times).ToString());
            
            }
        }
        #endregion

        #region PublicMethod

        /// <summary>
        /// Only a string parameter is used, and it is taken as an image file path; null and other
        /// types leave the state as it was. Both old images are disposed before being replaced, and
        /// the new base is shown directly. Slider values and the selected filter stay as they were
        /// and take effect at the next ApplyColorModify.
        /// </summary>
        public void OnNavigated(object param)
        {
            if (param != null)
            {
                if (param is string originalFilePath)
                {
                    AnalysisReportHelper.Report_General("ReturnToImageEditing");

                    originalImageData?.Dispose();
                    originalImageData = new MagickImage(originalFilePath);

                    OriginalFilePath = originalFilePath;

                    modifyImgData?.Dispose();

                    modifyImgData = (MagickImage)originalImageData.Clone();
                    ShowImageSource = originalImageData.ToBitmapSource();

                    ImageWidth = (int)originalImageData.Width;
                    ImageHeight = (int)originalImageData.Height;
                }
            }
        }

        /// <summary>
        /// Frees both native images and asks the layer service to release its layers. The finalizer
        /// runs it too.
        /// </summary>
        public void Dispose()
        {
            modifyImgData?.Dispose();
            originalImageData?.Dispose();
            EditLayerService.Instance.ClearForGC();
        }
        #endregion
    }
}
