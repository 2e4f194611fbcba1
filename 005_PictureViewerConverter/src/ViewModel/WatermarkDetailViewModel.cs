/*
 * Previews a text watermark on a set of images and lets the user step through them before
 * confirming. The constructor keeps the caller's collection, and Loaded fills the font lists, sets
 * the defaults and shows the first model. Every setter for text, font, size, color, rotation,
 * opacity or position calls ChangeImageParameter, which redraws from the current model's
 * OriginalImage through AddWatermark into ShowImage. ShowImage stays a preview until LastImage,
 * NextImage or ConfirmModification copies it into the current model's ShowImage. Loaded has to run
 * before the watermark text is cleared, because that path reads CurrentWatermarkModel directly.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Data;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Helper;
using PictureViewer.Converter.Models;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PictureViewer.Converter.ViewModel
{
    public class WatermarkDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the owning window; ConfirmModification invokes it to close, and nothing happens
        /// if it is unset.
        /// </summary>
        public Action CloseAction { get; set; }

        public RelayCommand<WatermarkTypeEnum> ChangeWatermarkTypeCommand { get; set; }

        public RelayCommand WindowMouseDownCommand { get; set; }

        public RelayCommand LoadedCommand { get; set; }

        public RelayCommand OpenColorPickerCommand { get; set; }

        public RelayCommand ConfirmModificationCommand { get; set; }


        public RelayCommand<WatermarkPositionEnum> ChangeWatermarkPositionCommand { get; set; }

        public RelayCommand ColorPickerCanceledCommand { get; set; }

        public RelayCommand CancelModificationCommand { get; set; }

        public RelayCommand LastImageCommand { get; set; }

        public RelayCommand NextImageCommand { get; set; }

        public RelayCommand<FunctionEventArgs<Color>> ColorPickerConfirmedCommand { get; set; }

        /// <summary>
        /// Replaced by the constructor argument, so the models are the caller's own instances and
        /// any preview written into them is seen by the caller.
        /// </summary>
        private ObservableCollection<WatermarkModel> WatermarkModels { get; set; } =
            new ObservableCollection<WatermarkModel>();

        private int _currentModelIndex;
        /// <summary>
        /// Index into WatermarkModels; NextImage and LastImage keep it within 0..Count-1. The model
        /// only switches once ShowImage is non-null, which is why Loaded also sets
        /// CurrentWatermarkModel itself. No change notification is raised for the index.
        /// </summary>
        public int CurrentModelIndex
        {
            get { return _currentModelIndex; }
            set
            {
                _currentModelIndex = value;
                if (WatermarkModels.Count() > 0 && ShowImage != null)
                {
                    CurrentWatermarkModel = WatermarkModels[value];
                }
            }
        }

        private WatermarkTypeEnum _currentWatermarkType;
        /// <summary>
        /// Only stored: no notification is raised, and the drawing code does not read it.
        /// </summary>
        public WatermarkTypeEnum CurrentWatermarkType
        {
            get { return _currentWatermarkType; }
            set
            {
                _currentWatermarkType = value;
            }
        }

        private string _watermarkText = string.Empty;
        public string WatermarkText
        {
            get { return _watermarkText; }
            set
            {
                _watermarkText = value;

                this.RaisePropertyChanged("WatermarkText");

                //为空重显示原图
                if (String.IsNullOrEmpty(value))
                {
                    // Empty text shows the model's original image, with no watermark drawn.
                    ShowImage = CurrentWatermarkModel.OriginalImage as BitmapSource;
                }
                else
                {
                    // Any non-empty text redraws from the original image using every current
                    // setting.
                    ChangeImageParameter();
                }
            }
        }

        public ObservableCollection<string> AllFontList { get; set; } = new ObservableCollection<string>();

        private string _selectFont;
        public string SelectFont
        {
            get { return _selectFont; }
            set
            {
                _selectFont = value;

                this.RaisePropertyChanged("SelectFont");

                ChangeImageParameter();
            }
        }

        public ObservableCollection<int> AllFontSizeList { get; set; } = new ObservableCollection<int>();

        /// <summary>
        /// Starts at 36, the same value Loaded selects, so the first redraw matches the list entry
        /// shown.
        /// </summary>
        private int _selectFontSize = 36;
        public int SelectFontSize
        {
            get { return _selectFontSize; }
            set
            {
                _selectFontSize = value;

                this.RaisePropertyChanged("SelectFontSize");

                ChangeImageParameter();
            }
        }

        private bool _isOpenColorPicker;
        public bool IsOpenColorPicker
        {
            get { return _isOpenColorPicker; }
            set
            {
                _isOpenColorPicker = value;

                this.RaisePropertyChanged("IsOpenColorPicker");
            }
        }

        private string currentCheckedColor = "#E42929";
        /// <summary>
        /// Kept as a color string; setting it rebuilds the swatch brush and redraws. A string that
        /// ColorConverter cannot parse makes this setter throw.
        /// </summary>
        public string CurrentCheckedColor
        {
            get
            {
                return currentCheckedColor;
            }
            set
            {
                currentCheckedColor = value;
                this.RaisePropertyChanged("CurrentCheckedColor");
                ColorBorderBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString(CurrentCheckedColor));

                ChangeImageParameter();
            }
        }

        private Brush colorBorderBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E42929"));
        public Brush ColorBorderBg
        {
            get
            {
                return colorBorderBg;
            }
            set
            {
                colorBorderBg = value;
                this.RaisePropertyChanged("ColorBorderBg");
            }
        }

        /// <summary>
        /// Rotation in degrees about the center of each drawn copy; the default of 45 tilts the
        /// text diagonally.
        /// </summary>
        private int _textRotate = 45;
        public int TextRotate
        {
            get { return _textRotate; }
            set
            {
                _textRotate = value;

                this.RaisePropertyChanged("TextRotate");

                ChangeImageParameter();
            }
        }

        /// <summary>
        /// Percent; ChangeImageParameter multiplies it by 0.01, so 25 draws the text at a quarter
        /// of full opacity.
        /// </summary>
        private int _textOpacity = 25;
        public int TextOpacity
        {
            get { return _textOpacity; }
            set
            {
                _textOpacity = value;

                this.RaisePropertyChanged("TextOpacity");

                ChangeImageParameter();
            }
        }



        private WatermarkModel _currentWatermarkModel;
        /// <summary>
        /// 当前图片
        /// </summary>
        public WatermarkModel CurrentWatermarkModel
        {
            get { return _currentWatermarkModel; }
            set
            {
                _currentWatermarkModel = value;
                this.RaisePropertyChanged("CurrentWatermarkModel");

                // Switching models shows the model's stored ShowImage, which may already carry a
                // watermark written during earlier navigation, instead of redrawing it; the next
                // setting change redraws from that model's original.
                if (value != null)
                {
                    ShowImage = value.ShowImage;
                }
            }
        }

        private ImageSource _showImage;
        /// <summary>
        /// 当前展示图片
        /// </summary>
        public ImageSource ShowImage
        {
            get { return _showImage; }
            set
            {
                _showImage = value;
                this.RaisePropertyChanged("ShowImage");
            }
        }

        private WatermarkPositionEnum _currentWatermarkPosition;
        /// <summary>
        /// Center draws a single copy; every other value takes the tiled branch in AddWatermark.
        /// </summary>
        public WatermarkPositionEnum CurrentWatermarkPosition
        {
            get { return _currentWatermarkPosition; }
            set
            {
                _currentWatermarkPosition = value;
                this.RaisePropertyChanged("CurrentWatermarkPosition");
                ChangeImageParameter();
            }
        }

        /// <summary>
        /// Only wires commands to private handlers; no image work happens until Loaded runs.
        /// </summary>
        public WatermarkDetailViewModel(ObservableCollection<WatermarkModel> models)
        {
            ColorPickerConfirmedCommand = new RelayCommand<FunctionEventArgs<Color>>(ColorPickerConfirmed);
            ColorPickerCanceledCommand = new RelayCommand(ColorPickerCanceled);
            OpenColorPickerCommand = new RelayCommand(OpenColorPicker);
            ChangeWatermarkTypeCommand = new RelayCommand<WatermarkTypeEnum>(ChangeWatermarkType);
            LoadedCommand = new RelayCommand(Loaded);
            WindowMouseDownCommand = new RelayCommand(WindowMouseDown);
            ChangeWatermarkPositionCommand = new RelayCommand<WatermarkPositionEnum>(ChangeWatermarkPosition);
            CancelModificationCommand = new RelayCommand(CancelModification);
            ConfirmModificationCommand = new RelayCommand(ConfirmModification);

            LastImageCommand = new RelayCommand(LastImage);
            NextImageCommand = new RelayCommand(NextImage);

            WatermarkModels = models;
        }

        private void NextImage()
        {
            // Both bounds stop navigation at the ends. The current preview is written into the
            // model first, so its watermark is kept for saving; the model's original stays the base.
            if (CurrentModelIndex == WatermarkModels.Count() - 1)
            {
                return;
            }

            CurrentWatermarkModel.ShowImage = ShowImage;
            // Going through the index setter loads the next model and shows its stored image.
            CurrentModelIndex++;
        }

        private void LastImage()
        {
            // Same guard as NextImage, at the first index.
            if (CurrentModelIndex == 0)
            {
                return;
            }

            CurrentWatermarkModel.ShowImage = ShowImage;
            CurrentModelIndex--;
        }

        /// <summary>
        /// Saves only the current model's preview; the other models keep whatever navigation last
        /// wrote into them.
        /// </summary>
        private void ConfirmModification()
        {
            CurrentWatermarkModel.ShowImage = ShowImage;

            CloseAction?.Invoke();
        }

        private void CancelModification()
        {
            // Cancel returns the preview to the original image without closing the window.
            ShowImage = CurrentWatermarkModel.OriginalImage as BitmapSource;
        }

        private void ChangeWatermarkPosition(WatermarkPositionEnum watermarkPosition)
        {
            CurrentWatermarkPosition = watermarkPosition;
        }

        /// <summary>
        /// Empty handler, so the bound mouse-down command has no effect.
        /// </summary>
        private void WindowMouseDown()
        {

        }

        /// <summary>
        /// Color.ToString yields an "#AARRGGBB" string, for example "#FFFF0000" for opaque red,
        /// which the CurrentCheckedColor setter parses back. The alpha stays in the color, so an
        /// alpha of 0x80 combined with TextOpacity 25 gives about 0.5 × 0.25 ≈ 0.125 effective
        /// opacity.
        /// </summary>
        private void ColorPickerConfirmed(FunctionEventArgs<Color> args)
        {
            var result = args.Info;
            IsOpenColorPicker = false;
            CurrentCheckedColor = result.ToString();
        }

        private void ColorPickerCanceled()
        {
            IsOpenColorPicker = false;
        }

        private void OpenColorPicker()
        {
            IsOpenColorPicker = true;
        }

        /// <summary>
        /// Setting SelectFont, SelectFontSize and CurrentWatermarkPosition here calls
        /// ChangeImageParameter each time, which does nothing while no model is current.
        /// </summary>
        private void Loaded()
        {
            CurrentWatermarkType = WatermarkTypeEnum.TextWatermark;
            FontHelper.GetComputerAllFont().ForEach(p => AllFontList.Add(p));
            SelectFont = "楷体";

            FontHelper.FontSize.ForEach(p => AllFontSizeList.Add(p));
            SelectFontSize = 36;

            CurrentWatermarkPosition = WatermarkPositionEnum.Center;

            if (WatermarkModels.Count() > 0)
            {
                // ShowImage is still null at this point, so the index setter does not switch
                // models; the next line does that explicitly.
                CurrentModelIndex = 0;
                CurrentWatermarkModel = WatermarkModels[CurrentModelIndex];
                // The cast yields null if the stored image is not a BitmapSource.
                ShowImage = CurrentWatermarkModel.ShowImage as BitmapSource;
            }
        }

        private void ChangeWatermarkType(WatermarkTypeEnum currentWatermarkType)
        {
            CurrentWatermarkType = currentWatermarkType;
        }


        /// <summary>
        /// 每次一操作，都应该隔离出来一份新的图片.
        /// </summary>
        public void ChangeImageParameter()
        {
            // The watermark is always drawn on the model's original image, not on the current
            // preview or the stored one, so changing the size from 36 to 48 replaces the text instead of layering a
            // second copy.
            if (CurrentWatermarkModel != null)
            {
                var current = CurrentWatermarkModel.OriginalImage as BitmapSource;

                // TextOpacity is converted from percent to the 0..1 range that the brush Opacity
                // expects.
                ShowImage = AddWatermark
                    (
                    current,
                    SelectFont,
                    CurrentCheckedColor,
                    WatermarkText,
                    SelectFontSize,
                    TextRotate,
                    TextOpacity * 0.01,
                    CurrentWatermarkPosition
                    );
            }
        }

        /// <summary>
        /// Draws the image and the text into a DrawingVisual, then bakes the result into a new
        /// bitmap with the original's pixel size and DPI; the original bitmap is only read.
        /// </summary>
        public BitmapSource AddWatermark(BitmapSource originalImage, string fontFamily, string colorFont, string watermarkText,
            double fontSize, double angle, double opacity, WatermarkPositionEnum watermarkPosition)
        {
            DrawingVisual drawingVisual = new DrawingVisual();

            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                Color color = (Color)ColorConverter.ConvertFromString(colorFont);

                // The image is drawn at its pixel size as device-independent units. The render
                // target below scales by its DPI over 96, so this scale undoes that and the two
                // line up for a 72 or 300 dpi picture too.
                drawingContext.PushTransform(new ScaleTransform(96 / originalImage.DpiX, 96 / originalImage.DpiY));
                drawingContext.DrawImage
                    (originalImage, new Rect(0, 0, originalImage.PixelWidth, originalImage.PixelHeight));

                Typeface typeface = new Typeface(fontFamily);

                // Brush opacity multiplies with the color's own alpha channel.
                Brush foreground = new SolidColorBrush(color) { Opacity = opacity };

                // The text is drawn inside the DPI scale, so font size and positions end up in
                // image pixels. On a 300 dpi image a size of 36 is scaled by 96/300 and then back
                // by 300/96, so the em size stays 36 image pixels at any DPI.
                FormattedText formattedText = new FormattedText(watermarkText, CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight, typeface, fontSize, foreground, VisualTreeHelper.GetDpi(drawingVisual).PixelsPerDip);


                if (watermarkPosition == WatermarkPositionEnum.Center)
                {
                    // Centers the text box: for a 1000-pixel-wide image and text 200 wide, x =
                    // (1000 - 200) / 2 = 400.
                    double x = (originalImage.PixelWidth - formattedText.Width) / 2;
                    double y = (originalImage.PixelHeight - formattedText.Height) / 2;

                    // Apply rotation transformation
                    drawingContext.PushTransform(new RotateTransform(angle, x + formattedText.Width / 2, y + formattedText.Height / 2));
                    drawingContext.DrawText(formattedText, new Point(x, y));
                    drawingContext.Pop();
                }
                else
                {

                    // Tiles step by 1.5 times the text size. Text 200×50 on a 1000×600 image steps
                    // 300×75, giving columns at 0, 300, 600 and 900 and rows from 0 to 525, so 4 ×
                    // 8 = 32 copies; any part past the edge is clipped by the bitmap.
                    double tileWidth = formattedText.Width * 1.5;
                    double tileHeight = formattedText.Height * 1.5;

                    // Draw watermarks to fill entire image

                    if (tileWidth > 0 && tileHeight > 0)
                    {
                        // The guard above stops a zero step from looping forever; empty text,
                        // which other setters can still pass here, has zero width.
                        for (double y = 0; y < originalImage.PixelHeight; y += tileHeight)
                        {
                            for (double x = 0; x < originalImage.PixelWidth; x += tileWidth)
                            {
                                // Apply rotation transformation
                                drawingContext.PushTransform(new RotateTransform(angle, x + formattedText.Width / 2, y + formattedText.Height / 2));
                                drawingContext.DrawText(formattedText, new Point(x, y));
                                drawingContext.Pop();
                            }
                        }
                    }
                }
                // Pops the DPI scale pushed before the image; each rotation push is already popped
                // inside its own branch.
                drawingContext.Pop();
            }

            // Same pixel size and DPI as the source, in premultiplied BGRA, so the DPI scale above
            // maps the drawing one to one onto its pixels.
            RenderTargetBitmap watermarkedImage = new RenderTargetBitmap
                (originalImage.PixelWidth, originalImage.PixelHeight, originalImage.DpiX,
                originalImage.DpiY, PixelFormats.Pbgra32);

            watermarkedImage.Render(drawingVisual);

            return watermarkedImage;
        }
    }
}
