/*
 * Backs a WPF page where a picture is loaded, sent to remote image services for processing, and
 * the result shown, compared with the original, played if animated and saved. OnNavigated or the
 * open dialog loads a file as an original AIImageItem. Each processing command first passes
 * IsCanProcessedImage, which checks login, a per-feature free trial and the remaining points. It
 * then calls a cloud processor, turns the returned Base64 or downloaded URL into a result item
 * through AddItem, and charges the run through ConsumptionTimes. A transparent InkCanvas sized to
 * the image collects dragged boxes into RectangleRegionList for watermark removal, while cropping
 * and text work locally on layers from EditLayerService without that gate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using HandyControl.Controls;
using ImageMagick;
using Microsoft.Win32;
using Torlavex.AppBase;
using Torlavex.UI.Mvvm;
using PictureViewer.AIImage.ALIYun;
using PictureViewer.AIImage.Model;
using PictureViewer.Analysis;
using PictureViewer.EditPicture.Helper;
using PictureViewer.EditPicture.Service;
using PictureViewer.EditPicture.ViewModels;
using PictureViewer.Enums;
using PictureViewer.Extensions;
using PictureViewer.Helper;
using PictureViewer.Interfaces;
using PictureViewer.Models;
using PictureViewer.Navigation;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using PictureViewer.View.Toast;
using Application = System.Windows.Application;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace PictureViewer.ViewModels;

/// <summary>
/// Holds one loaded picture at a time. AIImageItems keeps the original item plus at most one result
/// item, because AddItem only appends when no non-original item exists and otherwise overwrites it.
/// </summary>
public class AIEditViewModel : UIVm, INavigatableModel, EditPictureWindowViewModel
{
    /// <summary>
    /// The same collection also reaches the interface as a non-generic ICollection through the
    /// explicit member below.
    /// </summary>
    private ObservableCollection<AIImageItem> _AIImageItems = new ObservableCollection<AIImageItem>();

    /// <summary>
    /// Starts on clarity enhancement. Besides choosing the GenerateImage branch, this value keys
    /// the trial counter in the local store, the points price through Required(), and the analytics
    /// event names.
    /// </summary>
    private AIImageProcessing _SelectAIImageProcessing = AIImageProcessing.ImageClarityEnhancement;

    /// <summary>
    /// Bounds of each finished box in InkCanvas coordinates, sent to watermark removal. It is
    /// cleared together with the boxes drawn on the canvas.
    /// </summary>
    private ObservableCollection<RectangleRegion> _RectangleRegionList = new ObservableCollection<RectangleRegion>();
    /// <summary>
    /// Set by LoadedCommand; every toast is shown over this element, so toasts rely on Loaded
    /// having run.
    /// </summary>
    private FrameworkElement Element;
    private string _originalFilePath;
    private ImageSource _OriginalImageSource;
    private ImageSource _showImageSource;
    private int _imageWidth;
    private int _imageHeight;
    private bool _IsProcessing;
    private AIImageItem _SelectImageItem;
    private bool _IsDragMode;

    private InkCanvas _InkCanvas;

    /// <summary>
    /// Live rubber-band rectangle reused for every drag; MouseUp leaves a separate copy behind for
    /// each finished box.
    /// </summary>
    private Rectangle _currentSelectionRect;

    /// <summary>
    /// Used only by Return to go back to the display view.
    /// </summary>
    private INavigateService service;

    public bool Result { get; set; }

    public Action CloseAction { get; set; }

    public string OriginalFilePath
    {
        get => _originalFilePath;
        set => SetValue(ref _originalFilePath, value);
    }

    public ImageSource OriginalImageSource
    {
        get => _OriginalImageSource;
        set => SetValue(ref _OriginalImageSource, value);
    }

    public ImageSource ShowImageSource
    {
        get => _showImageSource;
        set => SetValue(ref _showImageSource, value);
    }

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

    public bool IsProcessing
    {
        get => _IsProcessing;
        set => SetValue(ref _IsProcessing, value);
    }

    public ObservableCollection<AIImageItem> AIImageItems
    {
        get => _AIImageItems;
        set => SetValue(ref _AIImageItems, value);
    }

    ICollection EditPictureWindowViewModel.AIImageItems => AIImageItems;

    public AIImageItem SelectImageItem
    {
        get => _SelectImageItem;
        set => SetValue(ref _SelectImageItem, value);
    }

    /// <summary>
    ///     选择AI图片处理类型
    /// </summary>
    public AIImageProcessing SelectAIImageProcessing
    {
        get => _SelectAIImageProcessing;
        set => SetValue(ref _SelectAIImageProcessing, value);
    }

    public bool IsDragMode
    {
        get => _IsDragMode;
        // Turning drag mode on wipes all drawn boxes and their recorded bounds before the value is
        // stored. Turning it off, as every processing command does first, keeps them so watermark
        // removal can still use them.
        set
        {
            if (value)
            {
                RectangleRegionList.Clear();
                InkCanvas?.Children.Clear();
            }

            SetValue(ref _IsDragMode, value);
        }
    }

    public ObservableCollection<RectangleRegion> RectangleRegionList
    {
        get => _RectangleRegionList;
        set => SetValue(ref _RectangleRegionList, value);
    }

    public InkCanvas InkCanvas
    {
        get => _InkCanvas;
        set => SetValue(ref _InkCanvas, value);
    }

    /// <summary>
    /// Anchor corner recorded on MouseDown; MouseMove spans the box between it and the pointer.
    /// </summary>
    private Point RectPoint { get; set; }

    /// <summary>
    /// True only between a watermark-mode MouseDown and the next MouseUp, so holding the button and
    /// moving in other modes draws nothing.
    /// </summary>
    private bool StartSelectRegion { get; set; } = false;

    public RelayCommand<FrameworkElement> LoadedCommand { get; set; }

    public ICommand OpenImageFileCommand { get; set; }

    /// <summary>
    ///     提高清晰度
    /// </summary>
    public ICommand EnhanceImageClarityCommand { get; set; }

    /// <summary>
    ///     高清无损放大
    /// </summary>
    public ICommand LosslessScaleCommand { get; set; }

    /// <summary>
    ///     黑白上色
    /// </summary>
    public ICommand ColorizeImageCommand { get; set; }

    /// <summary>
    ///     去除水印
    /// </summary>
    public ICommand ClearWatermarksCommand { get; set; }

    /// <summary>
    ///     仿照风格
    /// </summary>
    public ICommand ImitatePhotoStyleCommand { get; set; }

    /// <summary>
    ///     生成动图
    /// </summary>
    public ICommand GenerateDynamicImageCommand { get; set; }

    /// <summary>
    ///     切换图片
    /// </summary>
    public ICommand SwitchImageCommand { get; set; }

    /// <summary>
    ///     保存图片为
    /// </summary>
    public ICommand SaveAsImageCommand { get; set; }

    /// <summary>
    ///     生成图片
    /// </summary>
    public ICommand GenerateImageCommand { get; set; }

    /// <summary>
    ///     返回
    /// </summary>
    public ICommand ReturnCommand { get; set; }

    /// <summary>
    ///     购买积分
    /// </summary>
    public ICommand BuyCreditCommand { get; set; }

    /// <summary>
    ///     裁剪
    /// </summary>
    public ICommand CropImageCommand { get; set; }

    /// <summary>
    ///     添加文字
    /// </summary>
    public ICommand ApplyTextCommand { get; set; }

    /// <summary>
    /// Only stores the navigation service and binds each command to its private handler. No
    /// picture, item or canvas exists until OnNavigated runs.
    /// </summary>
    public AIEditViewModel(INavigateService navigationService)
    {
        service = navigationService;
        LoadedCommand = new RelayCommand<FrameworkElement>(Loaded);
        OpenImageFileCommand = new UICommand(OpenImageFile);
        EnhanceImageClarityCommand = new UICommand(EnhanceImageClarity);
        LosslessScaleCommand = new UICommand(LosslessScale);
        ColorizeImageCommand = new UICommand(ColorizeImage);
        ClearWatermarksCommand = new UICommand(ClearWatermarks);
        ImitatePhotoStyleCommand = new UICommand(ImitatePhotoStyle);
        GenerateDynamicImageCommand = new UICommand(GenerateDynamicImage);
        SaveAsImageCommand = new UICommand(SaveAsImage);
        GenerateImageCommand = new UICommand(GenerateImage);
        ReturnCommand = new UICommand(Return);
        BuyCreditCommand = new UICommand(BuyCredit);
        SwitchImageCommand = new UICommand(SwitchImage);
        CropImageCommand = new UICommand(CropImage);
        ApplyTextCommand = new UICommand(ApplyText);
    }

    private void Loaded(FrameworkElement frameworkElement)
    {
        Element = frameworkElement;
    }

    /// <summary>
    /// Builds a fresh transparent canvas as large as the image in pixels and puts the hidden
    /// selection rectangle on it. Called at the end of OnNavigated because the size is read from
    /// ImageWidth and ImageHeight, which must already hold the new picture's values.
    /// </summary>
    private void InitInkCanvas()
    {
        InkCanvas = new InkCanvas();

        // 设置InkCanvas的大小与图像相似
        InkCanvas.Width = ImageWidth;
        InkCanvas.Height = ImageHeight;

        // 设置InkCanvas的背景为透明色
        InkCanvas.Background = Brushes.Transparent;
        // With EditingMode None the canvas collects no ink strokes, so mouse input serves only the
        // box selection handlers attached below.
        InkCanvas.EditingMode = InkCanvasEditingMode.None;

        // 创建选中区域的矩形
        _currentSelectionRect = new Rectangle
        {
            Width = 0,
            Height = 0,
            Fill = new SolidColorBrush(Color.FromArgb(100, 135, 123, 229)),
            Stroke = Brushes.White,
            StrokeThickness = 1,
            Visibility = Visibility.Hidden
        };

        // 将矩形添加到InkCanvas
        InkCanvas.Children.Add(_currentSelectionRect);
        // 为InkCanvas添加事件处理
        InkCanvas.MouseDown += InkCanvas_MouseDown;
        InkCanvas.MouseMove += InkCanvas_MouseMove;
        InkCanvas.MouseUp += InkCanvas_MouseUp;
        InkCanvas.KeyUp += InkCanvas_KeyUp;

        RectangleRegionList.Clear();
    }

    /// <summary>
    /// Detaches the four handlers InitInkCanvas attached; the canvas, its boxes and
    /// RectangleRegionList are left as they are.
    /// </summary>
    private void CancelInkCanvas()
    {
        if (InkCanvas != null)
        {
            InkCanvas.MouseDown -= InkCanvas_MouseDown;
            InkCanvas.MouseMove -= InkCanvas_MouseMove;
            InkCanvas.MouseUp -= InkCanvas_MouseUp;
            InkCanvas.KeyUp -= InkCanvas_KeyUp;
        }
    }

    /// <summary>
    /// Escape removes every box, including the live selection rectangle, and all recorded bounds.
    /// The next drag puts the live rectangle back in MouseMove.
    /// </summary>
    private void InkCanvas_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            RectangleRegionList?.Clear();
            InkCanvas?.Children.Clear();
        }
    }

    /// <summary>
    /// Normalises the anchor and pointer into a top-left corner and a size, so dragging in any
    /// direction works. For example, anchor (50,40) and pointer (20,90) give left 20, top 40, width
    /// 30 and height 50.
    /// </summary>
    private void InkCanvas_MouseMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed && StartSelectRegion)
        {
            var curPoint = e.GetPosition(InkCanvas);

            var left = Math.Min(RectPoint.X, curPoint.X);
            var right = Math.Max(RectPoint.X, curPoint.X);
            var top = Math.Min(RectPoint.Y, curPoint.Y);
            var bottom = Math.Max(RectPoint.Y, curPoint.Y);
            var w = Math.Abs(right - left);
            var h = Math.Abs(bottom - top);

            _currentSelectionRect.Width = w;
            _currentSelectionRect.Height = h;
            _currentSelectionRect.Visibility = Visibility.Visible;

            // Escape or another clear may have removed the live rectangle from the canvas, so it
            // is re-added before being positioned.
            if (!InkCanvas.Children.Contains(_currentSelectionRect))
            {
                InkCanvas.Children.Add(_currentSelectionRect);
            }

            InkCanvas.SetLeft(_currentSelectionRect, left);
            InkCanvas.SetTop(_currentSelectionRect, top);
        }
    }

    private void InkCanvas_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Selection starts only in watermark removal mode. The box begins as a 12 by 12 square at
        // the click point until the first move resizes it.
        if (e.LeftButton == MouseButtonState.Pressed && SelectAIImageProcessing == AIImageProcessing.AIWatermarkRemoval)
        {
            StartSelectRegion = true;

            _currentSelectionRect.Width = 12;
            _currentSelectionRect.Height = 12;

            RectPoint = e.GetPosition(InkCanvas);

            InkCanvas.SetLeft(_currentSelectionRect, RectPoint.X);
            InkCanvas.SetTop(_currentSelectionRect, RectPoint.Y);
        }
    }

    /// <summary>
    /// Freezes the live rectangle into a new one with the same size, place and look, and records
    /// its bounds. Each release adds one box and one RectangleRegion from the live rectangle's last
    /// size and position; with no move since MouseDown, that is the 12 by 12 square.
    /// </summary>
    private void InkCanvas_MouseUp(object sender, MouseButtonEventArgs e)
    {
        StartSelectRegion = false;

        var selectionRect = new Rectangle
        {
            Width = _currentSelectionRect.Width,
            Height = _currentSelectionRect.Height,
            Fill = _currentSelectionRect.Fill,
            Stroke = _currentSelectionRect.Stroke,
            StrokeThickness = _currentSelectionRect.StrokeThickness
        };
        // 设置新矩形的位置与原始矩形相同
        var left = InkCanvas.GetLeft(_currentSelectionRect);
        var top = InkCanvas.GetTop(_currentSelectionRect);

        InkCanvas.SetLeft(selectionRect, left);
        InkCanvas.SetTop(selectionRect, top);

        // Values are canvas units on a canvas sized to the image's pixel width and height in
        // InitInkCanvas.
        RectangleRegionList.Add(new RectangleRegion(left, top, selectionRect.Width, selectionRect.Height));

        // 将新矩形添加到InkCanvas中
        InkCanvas.Children.Add(selectionRect);
    }

    /// <summary>
    /// Accepts only a string path; any other parameter is ignored. The file is decoded once with
    /// Magick.NET and converted for both ShowImageSource and OriginalImageSource. The original item
    /// carries the file's own Base64, which processing calls send while it is selected. Items are
    /// appended without clearing the list, so OpenImageFile clears it before calling.
    /// </summary>
    public void OnNavigated(object param)
    {
        if (param != null)
        {
            if (param is string path)
            {
                OriginalFilePath = path;

                AnalysisReportHelper.Report_General("ReturnToImageEditing");

                var originalImage = new MagickImage(path);

                ShowImageSource = originalImage.ToBitmapSource();
                OriginalImageSource = originalImage.ToBitmapSource();

                // Width and Height are cast to int here; they later size the InkCanvas built by
                // InitInkCanvas.
                ImageWidth = (int)originalImage.Width;
                ImageHeight = (int)originalImage.Height;

                var item = new AIImageItem
                {
                    IsOriginalImage = true,
                    Base64 = ImageSourceHelper.ConvertImageToBase64(path),
                    ImageSource = ShowImageSource
                };
                SelectImageItem = item;
                AIImageItems.Add(item);

                InitInkCanvas();
            }
        }
    }

    private void OpenImageFile()
    {
        // 设置文件选择对话框
        var openFileDialog = new OpenFileDialog();
        openFileDialog.Title = LanguageHelper.GetValue("SelectPicture"); // 设置文件选择对话框的标题
        // The filter puts a leading * before the shared extension list and joins the entries with
        // ;*, so entries x and y become *x;*y.
        openFileDialog.Filter =
            $"Image File|*{string.Join(";*", SetAssoicateService.extension)}"; // 设置文件过滤器，只能打开图片文件
        openFileDialog.FilterIndex = 1; // 设置默认文件过滤器为第一个
        openFileDialog.Multiselect = false; // 设置是否允许打开多个文件
        openFileDialog.RestoreDirectory = true; // 恢复对话框打开时的原始目录

        if (openFileDialog.ShowDialog() == true)
        {
            // Choosing a file discards the current original and result before the new file becomes
            // the original.
            AIImageItems.Clear();
            OnNavigated(openFileDialog.FileName);
        }
    }

    /// <summary>
    /// Stores a result. The first non-original item is overwritten in place if one exists;
    /// otherwise a new item is appended, so repeated runs replace the previous result instead of
    /// piling up. IsGif follows whether gifPath is non-empty. Selecting the item afterwards means
    /// later runs start from this result's Base64.
    /// </summary>
    private void AddItem(string base64, string filename = "", string gifPath = "", bool isGif = false)
    {
        var item = AIImageItems.FirstOrDefault(x => !x.IsOriginalImage);
        if (item == null)
        {
            item = new AIImageItem
            {
                Base64 = base64,
                ImageSource = ImageSourceHelper.Base64ToImageSource(base64),
                IsGif = !string.IsNullOrEmpty(gifPath),
                GifPath = gifPath,
                FileName = filename
            };
            AIImageItems.Add(item);
        }
        else
        {
            item.Base64 = base64;
            item.ImageSource = ImageSourceHelper.Base64ToImageSource(base64);
            item.IsGif = !string.IsNullOrEmpty(gifPath);
            item.GifPath = gifPath;
            item.FileName = filename;
        }

        SelectImageItem = item;
    }

    /// <summary>
    ///     提高清晰度
    /// </summary>
    /// <returns></returns>
    private async void EnhanceImageClarity()
    {
        // Clearing drag mode keeps the boxes. If the gate returns false, the run ends here without
        // any further message.
        IsDragMode = false;
        if (await IsCanProcessedImage())
        {
            if (!SelectImageItem.IsGif)
            {
                IsProcessing = true;

                // Sends the selected item's Base64 and receives Base64 back directly. Unlike the
                // other commands, this one also sets ShowImageSource to the result.
                var imageBase64 = await new BaiDuCloudImageProcessor().EnhanceImageClarity(SelectImageItem.Base64);
                if (!string.IsNullOrEmpty(imageBase64))
                {
                    ShowImageSource = ImageSourceHelper.Base64ToImageSource(imageBase64);

                    AddItem(imageBase64);

                    // Charging happens only after a non-empty result, so a failed call uses
                    // neither points nor the free trial.
                    ConsumptionTimes();
                }
                else
                {
                    GenerateFailToast(@"生成失败,请检查是否符合以下要求：
图像大小：大约为8M以内。
图像分辨率：最短边至少10px，最长边最大5000px，长宽比4：1以内。");
                }

                IsProcessing = false;
            }
            else
            {
                GenerateFailToast("生成失败, 不支持GIF格式。");
            }
        }
    }

    /// <summary>
    ///     高清无损放大2倍
    /// </summary>
    private async void LosslessScale()
    {
        IsDragMode = false;

        if (await IsCanProcessedImage())
        {
            if (!SelectImageItem.IsGif)
            {
                IsProcessing = true;
                var aliYunIImageProcessor = new AliCloudImageProcessor();
                // The name, original base name plus a timestamp, is passed to the service and kept
                // as the result's FileName.
                var newFileName = GenerateFileName(OriginalFilePath);
                // The 2 is the scale factor. The service answers with a URL, which is fetched and
                // re-encoded as Base64.
                var imageUrl =
                    await aliYunIImageProcessor.LosslessScaleImage(newFileName, SelectImageItem.Base64, 2);

                if (!string.IsNullOrEmpty(imageUrl))
                {
                    var downloadBase64 = await DownloadImageFromUrl(imageUrl);
                    // A failed download returns null, which leaves no result, shows no toast and
                    // charges nothing.
                    if (downloadBase64 != null)
                    {
                        AddItem(downloadBase64, newFileName);

                        ConsumptionTimes();
                    }
                }
                else
                {
                    GenerateFailToast(@"生成失败,请检查是否符合以下要求：
图像格式：JPEG、JPG、PNG、BMP。
图像大小：不超过 3 MB。
图像分辨率：不小于 32×32 像素，长边不大于 1920 像素，短边不大于 1080 像素。");
                }

                IsProcessing = false;
            }
            else
            {
                GenerateFailToast("生成失败, 不支持GIF格式。");
            }
        }
    }

    /// <summary>
    ///     黑白上色
    /// </summary>
    private async void ColorizeImage()
    {
        IsDragMode = false;

        if (await IsCanProcessedImage())
        {
            if (!SelectImageItem.IsGif)
            {
                IsProcessing = true;
                var aliYunIImageProcessor = new AliCloudImageProcessor();
                var newFileName = GenerateFileName(OriginalFilePath);
                // Follows the same URL-then-download flow as LosslessScale, but takes no scale
                // argument.
                var imageUrl = await aliYunIImageProcessor.ColorizeImage(newFileName, SelectImageItem.Base64);

                if (!string.IsNullOrEmpty(imageUrl))
                {
                    var downloadBase64 = await DownloadImageFromUrl(imageUrl);
                    if (downloadBase64 != null)
                    {
                        AddItem(downloadBase64, newFileName);

                        ConsumptionTimes();
                    }
                }
                else
                {
                    GenerateFailToast(@"生成失败,请检查是否符合以下要求：
图像格式：JPG、JPEG、BMP、PNG。
图像大小：不超过10 MB。
图像分辨率：小于3000×3000像素。");
                }

                IsProcessing = false;
            }
            else
            {
                GenerateFailToast("生成失败, 不支持GIF格式。");
            }
        }
    }

    /// <summary>
    ///     去除水印
    /// </summary>
    private async void ClearWatermarks()
    {
        IsDragMode = false;

        if (await IsCanProcessedImage())
        {
            if (!SelectImageItem.IsGif)
            {
                // At least one box must have been drawn on the canvas. The whole list is sent as
                // an array together with the selected item's Base64.
                if (RectangleRegionList?.Count > 0)
                {
                    // 调用去除水印方法
                    var baiDuCloudImageProcessor = new BaiDuCloudImageProcessor();
                    IsProcessing = true;
                    var imageBase64 =
                        await baiDuCloudImageProcessor.ClearWatermarks(SelectImageItem.Base64,
                            RectangleRegionList.ToArray());

                    if (!string.IsNullOrEmpty(imageBase64))
                    {
                        AddItem(imageBase64);

                        ConsumptionTimes();
                    }
                    else
                    {
                        GenerateFailToast(@"生成失败,请检查是否符合以下要求：
图像大小：大约为8M以内。
图像分辨率：最短边至少10px，最长边最大5000px，长宽比4：1以内。");
                    }

                    // Boxes are cleared after every attempt, successful or not, so the next
                    // removal needs fresh selections.
                    IsProcessing = false;
                    RectangleRegionList.Clear();
                    InkCanvas?.Children.Clear();
                }
                else
                {
                    // An info toast instead of an error: the gate has passed but no request is
                    // made and nothing is charged.
                    ToastView.Show(Element, "请先在图片上框选水印区域，按ESC可清除区域", new ToastOptions
                    {
                        Icon = ToastIcons.Information,
                        Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#18181A")!,
                        Location = ToastLocation.OwnerCenter,
                        Time = 3000,
                        IconSize = 30,
                        FontSize = 14,
                        Foreground = Brushes.White
                    });
                }
            }
            else
            {
                GenerateFailToast("生成失败, 不支持GIF格式。");
            }
        }
    }

    /// <summary>
    ///     仿照风格
    /// </summary>
    private async void ImitatePhotoStyle()
    {
        IsDragMode = false;

        // Here a GIF selection is folded into the gate condition, so it ends the command without a
        // toast. Cancelling the second dialog also ends it, before IsProcessing is set.
        if (await IsCanProcessedImage() && !SelectImageItem.IsGif)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = @"Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg",
                Multiselect = false
            };

            if (openFileDialog.ShowDialog() == true)
            {
                IsProcessing = true;
                var aliYunImageProcessor = new AliCloudImageProcessor();
                var newFileName = GenerateFileName(OriginalFilePath);
                // The selected item's Base64 is sent together with the path of the second image
                // picked in the dialog above.
                var imageUrl =
                    await aliYunImageProcessor.ImitatePhotoStyle(newFileName, SelectImageItem.Base64,
                        openFileDialog.FileName);
                if (!string.IsNullOrEmpty(imageUrl))
                {
                    var downloadBase64 = await DownloadImageFromUrl(imageUrl);
                    if (downloadBase64 != null)
                    {
                        // Unlike the other URL-based commands, this result is stored without a
                        // FileName.
                        AddItem(downloadBase64);

                        ConsumptionTimes();
                    }
                }
                else
                {
                    GenerateFailToast(@"生成失败,请检查是否符合以下要求：
图像格式：JPG、JPEG、PNG。
图像大小：小于3 MB。
图像分辨率：大于32×32像素，小于3000×3000像素。");
                }

                IsProcessing = false;
            }
        }
    }

    /// <summary>
    ///     生成动图
    /// </summary>
    private async void GenerateDynamicImage()
    {
        IsDragMode = false;

        if (await IsCanProcessedImage())
        {
            if (!SelectImageItem.IsGif)
            {
                IsProcessing = true;
                // Only this command wraps its work in try/finally, so IsProcessing is cleared even
                // when a download, conversion or file read throws.
                try
                {
                    var aliYunImageProcessor = new AliCloudImageProcessor();
                    string newFileName = GenerateFileName(OriginalFilePath);
                    // The service returns a video URL; the "11" argument is passed through as
                    // written.
                    var videoUrl =
                        await aliYunImageProcessor.GenerateDynamicImage(newFileName, SelectImageItem.Base64,
                            "11");
                    if (!string.IsNullOrEmpty(videoUrl))
                    {
                        // The AVI and GIF are named after the original file rather than
                        // newFileName, so every run for the same picture reuses the same two paths
                        // in the temp folder.
                        string tempDir = GetTempDirectory();
                        string aviFilePath = Path.Combine(tempDir,
                            Path.GetFileNameWithoutExtension(OriginalFilePath) + ".avi");
                        var isDownloadSuccess = await DownloadVideoAsync(videoUrl, aviFilePath);
                        if (isDownloadSuccess)
                        {
                            string gifFilePath = Path.Combine(tempDir,
                                Path.GetFileNameWithoutExtension(OriginalFilePath) + ".gif");
                            // Only a successful conversion produces a result. The GIF's bytes
                            // become the item's Base64, and its path marks the item as a GIF for
                            // playback and saving.
                            bool success = await VideoToGifHelper.ConvertToGif(aviFilePath, gifFilePath, 10);
                            if (success)
                            {
                                string base64 = ConvertFileToBase64(gifFilePath);
                                AddItem(base64, newFileName, gifFilePath);

                                ConsumptionTimes();

                                // Playback starts at once because AddItem has just selected this
                                // GIF item.
                                PlayGif(gifFilePath);
                            }
                        }
                    }
                    else
                    {
                        GenerateFailToast(@"生成失败,请检查是否符合以下要求：
图像格式：JPG、JPEG、BMP、PNG。
图像大小：不超过 3 MB。
图像分辨率：大于 32×32 像素，小于 2000×2000 像素。");
                    }
                }
                catch (Exception e)
                {
                    // Errors are written to the console only; no toast is shown.
                    Console.WriteLine("Error generating dynamic image: " + e.Message);
                }
                finally
                {
                    IsProcessing = false;
                }
            }
            else
            {
                GenerateFailToast("生成失败, 不支持GIF格式。");
            }
        }
    }

    /// <summary>
    /// Returns true only when the run may go ahead: a logged-in user with the free trial unused for
    /// this feature, or a VIP whose remaining points cover Required(). Every other path returns
    /// false, sometimes after a side effect: a points toast, the VIP purchase page, or a login
    /// prompt.
    /// </summary>
    private async Task<bool> IsCanProcessedImage()
    {
        //选择功能后将框选区域清除
        if (SelectAIImageProcessing != AIImageProcessing.AIWatermarkRemoval)
        {
            RectangleRegionList.Clear();
            InkCanvas?.Children.Clear();
        }

        // The attempt is reported before any check, so declined runs are counted as well; success
        // is reported separately in ConsumptionTimes.
        AnalysisReportHelper.SendAIImageEvent(SelectAIImageProcessing.ToString());
        // A free trial is checked before VIP status. While the stored count for this processing
        // type is 0, any logged-in user may run it once without spending points, as long as a
        // picture is selected (the callers read SelectImageItem right after this check).
        if (AppManager.Current.Account.IsLogin)
        {
            if (GetTrialCount() == 0)
            {
                return SelectImageItem != null;
            }

            if (AppManager.Current.Account.User.IsVip)
            {
                if (SelectImageItem != null)
                {
                    // For example, if Required() gives 5 and only 3 points remain, the toast asks
                    // for a top-up and the method returns false.
                    var consumptionTimes = SelectAIImageProcessing.Required();
                    if (UserFunctionItemHelp.GetRemainingTimes(AppManager.Current.Account.User.Functions) >=
                        consumptionTimes)
                    {
                        return true;
                    }

                    GenerateFailToast($"本次操作所需{consumptionTimes}点，剩余点数不足，请先充值。");
                }
            }
            else
            {
                AnalysisReportHelper.Report_OpenVipPage("AI", "");
                PayHelper.OpenVIP(PurchaseSetMenu.VIP, "AI", Application.Current.MainWindow);
            }
        }
        else
        {
            // Login is awaited, but the method still returns false, so the user has to start the
            // command again afterwards.
            await AppManager.Current.Account.LoginAsync();
        }

        return false;
    }

    /// <summary>
    ///     消费功能使用次数
    /// </summary>
    private void ConsumptionTimes()
    {
        // Mirrors the gate. While the trial counter for this feature is 0, the run was free, so
        // the counter is raised and no points are taken. Once it is non-zero, Required() points
        // are deducted from the user's functions.
        if (GetTrialCount() == 0)
        {
            SetFunctionTrialCount();
        }
        else
        {
            UserFunctionItemHelp.ProcessConsumption(AppManager.Current.Account.User.Functions,
                SelectAIImageProcessing.Required());
        }

        AnalysisReportHelper.SendAIImageEvent(SelectAIImageProcessing + "_Success");
    }

    /// <summary>
    /// Reads the counter stored under the enum name of the current processing type, for example the
    /// key AIWatermarkRemoval. A missing key yields 0, which the gate and ConsumptionTimes treat as
    /// an unused trial.
    /// </summary>
    private int GetTrialCount()
    {
        return
            StoreEx.GetOrDefault(AppManager.Current.DataManager.LocalStore, SelectAIImageProcessing.ToString(),
                () => { return 0; });
    }

    private void SetFunctionTrialCount()
    {
        // Reads the counter, increments it and writes it back; starting from the 0 that
        // GetTrialCount saw, this stores 1 and ends the free trial for this feature.
        var value = AppManager.Current.DataManager.LocalStore.Get<int>(SelectAIImageProcessing.ToString());
        AppManager.Current.DataManager.LocalStore.Set(SelectAIImageProcessing.ToString(), ++value);
    }

    /// <summary>
    /// Controls the single GIF playback loop. Each PlayGif call replaces it, and StopGifAnimation
    /// cancels it.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource = null;

    private void PlayGif(string gifFilePath)
    {
        try
        {
            // A loop still playing from an earlier call is stopped before its source is replaced.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token; // 创建CancellationToken
            // The work goes straight back to the UI thread inside an async lambda, so frame
            // decoding and the playback loop run on the dispatcher. Invoke returns at the lambda's
            // first await, and the loop resumes there between delays.
            Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    var frames = new List<(BitmapSource, int)>();
                    using (var collection = new MagickImageCollection(gifFilePath))
                    {
                        // Required step to correct optimized gif frames
                        collection.Coalesce();

                        foreach (var frame in collection)
                        {
                            // AnimationDelay is in hundredths of a second, as in the GIF format,
                            // so multiplying by 10 gives milliseconds; a delay of 8 waits 80 ms.
                            frames.Add((frame.ToBitmapSource(), (int)frame.AnimationDelay * 10));
                        }
                    }

                    var index = 0;
                    // The loop also ends once the selected item is no longer a GIF, so switching
                    // to a still image stops it even without cancellation.
                    while (!token.IsCancellationRequested && SelectImageItem.IsGif)
                    {
                        Application.Current.Dispatcher.Invoke(() => { SelectImageItem.ImageSource = frames[index].Item1; });

                        ++index;
                        // Wraps to the first frame so the animation repeats. The delay awaited
                        // next is the one stored with the frame shown on the following pass.
                        if (index == frames.Count)
                        {
                            index = 0;
                        }

                        await Task.Delay(frames[index].Item2, token);
                    }
                });
            }, token);
        }
        catch (Exception e)
        {
        }
    }

    public void StopGifAnimation()
    {
        // Cancelling ends the loop at its next check and also cancels the delay it is waiting on.
        _cancellationTokenSource?.Cancel();
    }

    private string GetTempDirectory()
    {
        // Creates the AITempFile folder under the app's data directory on first use and returns
        // its path on every call.
        var tempDirectory = Path.Combine(AppManager.Current.DataManager.DataDir, "AITempFile");
        if (!Directory.Exists(tempDirectory))
        {
            Directory.CreateDirectory(tempDirectory);
        }

        return tempDirectory;
    }

    /// <summary>
    ///     回到图片编辑页
    /// </summary>
    private void Return()
    {
        // Navigation happens first, then the canvas handlers are detached; the items and boxes are
        // not cleared here.
        service.NavigateTo("PictureViewer.View.DisplayImageView");
        CancelInkCanvas();
    }

    /// <summary>
    ///     购买积分
    /// </summary>
    private void BuyCredit()
    {
        // Reports the page opening for analytics, then opens the purchase window on the points
        // menu over the main window.
        AnalysisReportHelper.Report_OpenVipPage("点数充值", "");
        PayHelper.OpenVIP(PurchaseSetMenu.Points, "点数充值", Application.Current.MainWindow);
    }

    private void GenerateFailToast(string errorMessage)
    {
        // Error toast centred over Element for 3000 ms; the info toast in ClearWatermarks uses the
        // same styling.
        ToastView.Show(Element, errorMessage, new ToastOptions
        {
            Icon = ToastIcons.Error,
            Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#18181A")!,
            Location = ToastLocation.OwnerCenter,
            Time = 3000,
            IconSize = 30,
            FontSize = 14,
            Foreground = Brushes.White
        });
    }

    /// <summary>
    /// Fetches a result image and returns its bytes as Base64, or null on any failure. A new
    /// HttpClient is created and disposed for each call.
    /// </summary>
    private static async Task<string> DownloadImageFromUrl(string url)
    {
        try
        {
            using (var client = new HttpClient())
            {
                using (var response = await client.GetAsync(url))
                {
                    // A non-success status counts as failure, like any exception below, and
                    // returns null, so an error body is never taken for the image.
                    response.EnsureSuccessStatusCode();

                    using (var content = response.Content)
                    {
                        var bytes = await content.ReadAsByteArrayAsync();
                        return Convert.ToBase64String(bytes);
                    }
                }
            }
        }
        catch (Exception e)
        {
        }

        return null;
    }

    /// <summary>
    /// Streams the response straight into outputPath, replacing any existing file. Returns true
    /// only after the full copy and false on any exception.
    /// </summary>
    private static async Task<bool> DownloadVideoAsync(string videoUrl, string outputPath)
    {
        try
        {
            using (var client = new HttpClient())
            {
                using (var response = await client.GetAsync(videoUrl))
                {
                    response.EnsureSuccessStatusCode();

                    using (var fileStream = new FileStream(outputPath, FileMode.Create, FileAccess.Write,
                               FileShare.None))
                    {
                        await response.Content.CopyToAsync(fileStream);
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
        }

        return false;
    }

    /// <summary>
    /// Reads the whole file into memory; it is used for the generated GIF so its bytes can be kept
    /// as the item's Base64.
    /// </summary>
    private string ConvertFileToBase64(string filePath)
    {
        byte[] fileBytes = File.ReadAllBytes(filePath);
        return Convert.ToBase64String(fileBytes);
    }

    /// <summary>
    /// Runs after the selection changes. Selecting the original discards drawn boxes. A GIF item
    /// restarts playback from its file, and any other item stops the loop.
    /// </summary>
    private void SwitchImage()
    {
        if (SelectImageItem != null)
        {
            if (SelectImageItem.IsOriginalImage)
            {
                RectangleRegionList.Clear();
                InkCanvas?.Children.Clear();
            }

            if (!SelectImageItem.IsGif)
            {
                StopGifAnimation();
            }
            else
            {
                PlayGif(SelectImageItem.GifPath);
            }
        }
    }

    private void SaveAsImage()
    {
        if (SelectImageItem != null)
        {
            // The filter follows the item type: stills can be saved as JPEG, JPG, BMP or PNG, and
            // GIFs only as GIF.
            var dlg = new SaveFileDialog
            {
                AddExtension = true,
                Filter = !SelectImageItem.IsGif
                    ? "(jpeg)|*.jpeg;|(jpg)|*.jpg;|(bmp)|*.bmp;|(png)|*.png;"
                    : "(gif)|*.gif"
            };
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    if (!SelectImageItem.IsGif)
                    {
                        SaveBitmapImage(SelectImageItem.ImageSource, dlg.FileName);
                    }
                    else
                    {
                        // A GIF is copied byte for byte from GifPath rather than re-encoded,
                        // overwriting any file already at the chosen path.
                        File.Copy(SelectImageItem.GifPath, dlg.FileName, true);
                    }

                    Growl.Info(LanguageHelper.GetValue("SaveAsOK"), "");
                }
                catch (Exception e)
                {
                    // Any exception lands here, including the NotSupportedException that
                    // SaveBitmapImage throws for an unknown extension.
                    Growl.Info(LanguageHelper.GetValue("SaveFail"), "");
                }
            }
        }
    }

    /// <summary>
    /// Encodes a single frame with the encoder chosen from the lower-cased extension; out.PNG gives
    /// .png and a PngBitmapEncoder. Any other extension throws NotSupportedException before a file
    /// is opened.
    /// </summary>
    public static void SaveBitmapImage(ImageSource source, string filePath)
    {
        var bitmapImage = source as BitmapSource;

        BitmapEncoder encoder;

        // 根据文件扩展名选择编码器
        string extension = Path.GetExtension(filePath).ToLowerInvariant();
        switch (extension)
        {
            case ".jpg":
            case ".jpeg":
                encoder = new JpegBitmapEncoder();
                break;
            case ".bmp":
                encoder = new BmpBitmapEncoder();
                break;
            case ".png":
                encoder = new PngBitmapEncoder();
                break;
            default:
                throw new NotSupportedException("Unsupported image format: " + extension);
        }

        encoder.Frames.Add(BitmapFrame.Create(bitmapImage));

        // FileMode.Create overwrites an existing file at that path.
        using (var fileStream = new FileStream(filePath, FileMode.Create))
        {
            encoder.Save(fileStream);
        }
    }

    /// <summary>
    /// Maps the chosen processing type to its command, so each branch passes the same gate and
    /// charging path as its own button.
    /// </summary>
    private void GenerateImage()
    {
        // Each branch is async void and returns at its first await, so this method does not wait
        // for the run to finish. Cropping and Text have no branch: their own buttons apply them.
        switch (SelectAIImageProcessing)
        {
            case AIImageProcessing.ImageClarityEnhancement:
                EnhanceImageClarity();
                break;
            case AIImageProcessing.AIWatermarkRemoval:
                ClearWatermarks();
                break;
            case AIImageProcessing.LosslessImageZoom:
                LosslessScale();
                break;
            case AIImageProcessing.BlackAndWhiteColoring:
                ColorizeImage();
                break;
            case AIImageProcessing.ImageRetouching:
                ImitatePhotoStyle();
                break;
            case AIImageProcessing.MinorImageAnimation:
                GenerateDynamicImage();
                break;
        }
    }

    /// <summary>
    ///     裁剪：选中的图片裁剪到裁剪层上拖出的矩形。裁剪层以图片的像素为单位；不需要登录和点数。
    /// </summary>
    private void CropImage()
    {
        // Values are truncated to int, so X 10.7 and width 99.9 become 10 and 99. A selection
        // under 1 unit wide or high is ignored, and the cropped image replaces any earlier result
        // through AddItem.
        var rect = EditLayerService.Instance.CropLayerSelection();
        if (SelectImageItem != null && rect.Width >= 1 && rect.Height >= 1)
        {
            AddItem(CropImageHelper.Crop(SelectImageItem.Base64, (int)rect.X, (int)rect.Y, (int)rect.Width,
                (int)rect.Height), GenerateFileName(OriginalFilePath));
        }
    }

    /// <summary>
    ///     添加文字：文字层按图片的像素渲染，叠加到选中的图片上，文字框随后清除；不需要登录和点数。
    /// </summary>
    private void ApplyText()
    {
        if (SelectImageItem != null)
        {
            // Decodes the selected item's Base64 and draws the rendered text layer over it with
            // Over compositing from the top-left corner. The result replaces any earlier result
            // through AddItem.
            using (var image = new MagickImage(Convert.FromBase64String(SelectImageItem.Base64)))
            using (var text = LoadFromImageSourceHelper.LoadFromImageSource(EditLayerService.Instance.TextLayerImageSource()))
            {
                image.Composite(text, CompositeOperator.Over);
                AddItem(image.ToBase64(), GenerateFileName(OriginalFilePath));
            }

            // The text layer is cleared only when a picture was selected and the text was applied.
            EditLayerService.Instance.ClearTextLayer();
        }
    }

    private string GenerateFileName(string path)
    {
        // Drops the directory and extension and appends the local time: photo.png gives photo_
        // followed by fourteen digits from year to second. Two calls in the same second give the
        // same name.
        return Path.GetFileNameWithoutExtension(path) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
    }
}
