/*
 * Backs the picture display page. It loads an image together with the image files in its folder,
 * shows it through ImageMagick, and lets the user step through the pictures, rotate, delete, copy,
 * save or print them, or hand the picture to the edit, convert, OCR and slideshow windows.
 * OnNavigated and LoadDragFile start LoadImage, which waits for the view stored by Loaded, scans
 * the folder into fileImagePath and ThumbImageCollection, and puts the picture into ShowImage and
 * the template's main Image; later switches go through SwitchImageIndex. showImagePath and
 * FileIndex are the shared state: the commands read showImagePath, and GetNextItem and
 * GetPreviousItem move FileIndex. Display settings are written through to the app's local store,
 * the current path is broadcast under the "ImagePath" messenger token, and a simple edit mode
 * draws on a canvas through Drawer while blocking next and previous.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using ImageMagick;
using Microsoft.Win32;
using Torlavex.AppBase;
using Torlavex.UI;
using Torlavex.UI.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PictureViewer.Controls;
using PictureViewer.Converter.Enums;
using PictureViewer.EditPicture.Enums;
using PictureViewer.EditPicture.Helper;
using PictureViewer.EditPicture.ViewModels;
using PictureViewer.EditPicture.Views;
using PictureViewer.Enums;
using PictureViewer.Function.ImageEditor.Common.Enums;
using PictureViewer.Function.ImageEditor.Helper;
using PictureViewer.Helper;
using PictureViewer.Interfaces;
using PictureViewer.Models;
using PictureViewer.Navigation;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using PictureViewer.View;
using PictureViewer.View.Toast;
using PictureViewer.Windows;
using Application = System.Windows.Application;
using Window = System.Windows.Window;
using Drawer = PictureViewer.Function.ImageEditor.Helper.Drawer;
using ExtensionMethod = PictureViewer.Function.ImageEditor.Common.Extensions.FrameworkElementExtensions;
using Image = System.Windows.Controls.Image;
using PictureViewer.Analysis;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// The entry points are OnNavigated and LoadDragFile. The view must run LoadedCommand before
    /// any image can be shown, because LoadImage waits until displayImageView is set.
    /// </summary>
    public class DisplayImageViewModel : UIVm, INavigatableModel, IDragViewModel
    {
        /// <summary>
        /// Set only by Loaded. LoadImage spins until it is non-null, and both loaders search its
        /// cimViewer template for the watermark button and the main Image.
        /// </summary>
        private DisplayImageView displayImageView;
        /// <summary>
        /// Score-prompt threshold read from the local store in the constructor. It stays 0 when
        /// "ViewPictrueCount" is missing or "NoMoreShowScoreView" is present, and the navigation
        /// handlers compare PayHelper.ViewPictrueCount with 80 percent of it.
        /// </summary>
        public int ViewPictrueCount;
        #region Params

        private bool isSimpleEditMode;

        /// <summary>
        /// Each assignment of true reports a click. While the mode is on, PreviewNext and
        /// PreviewPrevious return at once; BackToViewCommandHandler clears the canvas and sets it
        /// back to false.
        /// </summary>
        public bool IsSimpleEditMode
        {
            get => isSimpleEditMode;
            set
            {
                SetValue(ref isSimpleEditMode, value);
                if (value)
                {
                    AnalysisReportHelper.Report_SimpleImageEditClick();
                }
            }
        }

        private OperationType _currentOperation;

        public OperationType CurrentOperation
        {
            get => _currentOperation;
            set
            {
                // Before Loaded has created the Drawer, an assigned tool is dropped without being
                // stored or raising a change, so the bound value keeps its old one.
                if (Drawer == null)
                {
                    return;
                }

                // The tool reaches Drawer before the change is raised, so it is already active
                // when listeners react.
                Drawer.DrawTool = value;
                SetValue(ref _currentOperation, value);
            }
        }

        private Drawer drawer;

        /// <summary>
        /// Created by Loaded on the view's ImageEditCanvas with ContinuousDraw on. Undo, clear and
        /// tool selection all act on this instance.
        /// </summary>
        public Drawer Drawer
        {
            get => drawer;
            set => SetValue(ref drawer, value);
        }

        private ImageSource showImage;

        /// <summary>
        /// Raises the change on every set, even when the same source is assigned again.
        /// SetDefaultImage can assign it from the LoadImage worker thread.
        /// </summary>
        public ImageSource ShowImage
        {
            get { return showImage; }
            set
            {
                showImage = value;
                OnPropertyChanged("ShowImage");
            }
        }

        private double currentImageActualRotate;

        public double CurrentImageActualRotate
        {
            get => currentImageActualRotate;
            set
            {
                SetValue(ref currentImageActualRotate, value);
                // The new angle is also written into every fileImagePath entry for showImagePath,
                // so SwitchImageIndex can restore it when that picture is shown again; callers
                // must update showImagePath first. Example: turning picture B right twice stores
                // 180 on B, and going to C and back to B sets the angle to 180 again.
                fileImagePath.Where(item => item.ImageFile.Equals(showImagePath))
                    .ToList()
                    .ForEach(item => item.Rotation = value);
            }
        }

        private bool showSmallImgInternal; //缩略图弹窗    


        /// <summary>
        /// Cleared by SwitchImageIndex and LoadImage whenever LockingRatio is off, so the thumbnail
        /// popup closes on each image change unless that setting is on.
        /// </summary>
        public bool ShowSmallImgInternal
        {
            get => showSmallImgInternal;
            set => SetValue(ref showSmallImgInternal, value);
        }

        private bool showThunbImage;

        /// <summary>
        /// Persisted under "ShowThunbImage" before the change is raised, so the constructor's own
        /// assignment writes the loaded or default value back to the store.
        /// </summary>
        public bool ShowThunbImage
        {
            get => showThunbImage;
            set
            {
                AppManager.Current.DataManager.LocalStore.Set("ShowThunbImage", value);
                SetValue(ref showThunbImage, value);
            }
        }

        private bool lockingRatio;

        /// <summary>
        /// Persisted under "LockingRatio". Besides its use by the view, it decides whether the
        /// thumbnail popup stays open across image changes.
        /// </summary>
        public bool LockingRatio
        {
            get => lockingRatio;
            set
            {
                AppManager.Current.DataManager.LocalStore.Set("LockingRatio", value);
                SetValue(ref lockingRatio, value);
            }
        }

        private bool showAerialView;

        /// <summary>
        /// Stored under the key "ShowImgMap", not under the property's name.
        /// </summary>
        public bool ShowAerialView
        {
            get => showAerialView;
            set
            {
                AppManager.Current.DataManager.LocalStore.Set("ShowImgMap", value);
                SetValue(ref showAerialView, value);
            }
        }

        /// <summary>
        /// Path of the picture being shown, read by the save, copy, rotate, delete, print and
        /// window-opening commands. OpenConvert and OpenEditPicture read it through
        /// ViewModelLocator.Instance.DispalyImage instead of this instance. SetDefaultImage sets it
        /// to null.
        /// </summary>
        public string showImagePath;

        /// <summary>
        /// Computed on each read with no change notification, so the A/B role is checked only when
        /// the binding evaluates. The button shows only when the test key reports role "a".
        /// </summary>
        public Visibility ShowOCRButton
        {
            get
            {
                if (!AppManager.Current.ABTest.IsRole("OCRDisplayTest_1111", "a"))
                {
                    return Visibility.Collapsed;
                }
                else { return Visibility.Visible; }
            }
        }

        public ICommand EnlargedImageSizeCommand { get; private set; }
        public ICommand ReduceImageSizeCommand { get; private set; }
        public ICommand RestoreSizeCommand { get; private set; }
        #endregion

        #region 控制图片

        public ICommand PreviousImgCommand { get; private set; }
        public ICommand NextImgCommand { get; private set; }
        public ICommand LeftRotationCommand { get; private set; }
        public ICommand RightRotationCommand { get; private set; }
        public ICommand DeleteImgCommand { get; private set; }
        public ICommand SetWallpaperCommand { get; private set; }
        public ICommand PreviewNextCommand { get; set; }
        public ICommand PreviewPreviousCommand { get; set; }
        /// <summary>设置“滚轮切换图片”：开启时滚轮切换上一张/下一张，否则缩放</summary>
        public bool ScrollWheelMode { get; private set; }
        public ICommand PrintCommand { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand ConversionCommand { get; set; }
        public ICommand OpenOcrWindowCommand { get; set; }
        public ICommand OCRCommand { get; set; }
        #endregion

        #region 本地图片快捷功能
        public ICommand RotateImageLeftCommand { get; private set; }
        public ICommand RotateImageRightCommand { get; private set; }
        public ICommand ImageCroppingCommand { get; private set; }
        public ICommand RemoveWatermarkCommand { get; private set; }
        public ICommand ResizeCommand { get; private set; }
        public ICommand PlayerCommand { get; private set; }
        #endregion

        #region 开放平台快捷功能
        public ICommand CopyCommand { get; set; }
        public ICommand ConvertCommand { get; set; }
        public ICommand SaveAsCommand { get; set; }
        public ICommand OpenEditPageCommand { get; set; }
        public ICommand EnlargedCommand { get; set; }
        public ICommand NarrowCommand { get; set; }

        /// <summary>
        /// A new UICommand is built on every read. It expects the view itself as its parameter.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new UICommand<DisplayImageView>(Loaded);
            }
        }

        /// <summary>
        /// Stores the view for the rest of the class and creates the Drawer. Until this runs,
        /// LoadImage's wait loop cannot finish and CurrentOperation ignores assignments.
        /// </summary>
        private void Loaded(DisplayImageView view)
        {
            displayImageView = view;
            this.Drawer = new Drawer(view.ImageEditCanvas);
            this.Drawer.ContinuousDraw = true;
        }
        #endregion

        #region 简易编辑

        public ICommand SimpleEditCommand { get; set; }
        public ICommand BackToViewCommand { get; set; }
        public ICommand YesCommand { get; set; }
        public ICommand ClearCanvasCommand { get; set; }
        public ICommand SaveImageCommand { get; set; }
        public ICommand RevokeCommand { get; set; }
        #endregion

        /// <summary>
        /// Separate copies of the fileImagePath entries, made by LoadImage with no thumbnail. A
        /// rotation stored later in fileImagePath is therefore not reflected here.
        /// OnVisibleItemsChanged indexes into this collection.
        /// </summary>
        private ObservableCollection<ImageInfoModel> _thumbImageCollection;

        public ObservableCollection<ImageInfoModel> ThumbImageCollection
        {
            get => _thumbImageCollection;
            set => SetValue(ref _thumbImageCollection, value);
        }

        private ImageInfoModel _currentPicture;

        public ImageInfoModel CurrentPicture
        {
            get => _currentPicture;
            // SetValue stores the value, and SwitchImageIndex then runs on every assignment; a
            // null value is ignored there.
            set
            {
                SetValue(ref _currentPicture, value);
                SwitchImageIndex(value);
            }
        }

        private int _currentPictureIndex;

        public int CurrentPictureIndex
        {
            get => _currentPictureIndex;
            set => SetValue(ref _currentPictureIndex, value);
        }


        private int _fileIndex;

        /// <summary>
        /// Position of showImagePath in fileImagePath and the cursor for GetNextItem and
        /// GetPreviousItem. -1 means the position is not known yet.
        /// </summary>
        public int FileIndex
        {
            get => _fileIndex;
            set => SetValue(ref _fileIndex, value);
        }


        /// <summary>
        /// Replaced as a whole by LoadImage and kept in suffix order. Entries carry the per-picture
        /// Rotation that CurrentImageActualRotate writes.
        /// </summary>
        List<ImageInfoModel> fileImagePath = new List<ImageInfoModel>(); //获取文件加下文件绝对路径
        /// <summary>
        /// The explicit length must equal the number of patterns or the initializer does not
        /// compile, so adding a format means raising 52 as well.
        /// </summary>
        readonly string[] suffix = new string[52] { "*.APNG", "*.ART", "*.BPG", "*.BRF", "*.CMYK", "*.CMYKA", "*.CUBE", "*.CUR", "*.CUT", "*.DCM", "*.DDS", "*.EXR", "*.GIF", "*.GRAY", "*.HDR", "*.ICO", "*.JNG", "*.JP2", "*.JFIF", "*.JPT", "*.J2C", "*.J2K", "*.JPEG", "*.JPE", "*.JPG", "*.ORF", "*.ORA", "*.PAM", "*.WEBP", "*.BMP", "*.PCX", "*.TIF", "*.TGA", "*.EXIF", "*.FPX",  "*.SVG", "*.PSD", "*.PNG", "*.CDR", "*.PCD", "*.DXF", "*.UFO", "*.EPS", "*.AI", "*.HDRI", "*.WMF", "*.FLIC", "*.EMF", "*.AVIF","*.HEIC","*.HEIF","*.JXL"};

        /// <summary>
        /// Navigation service used to move to DefaultView, EditView and CADImageView.
        /// </summary>
        private INavigateService ns;
        #region Constructor

        /// <summary>
        /// Builds the commands, then restores the stored settings through the property setters,
        /// which also write them back to the store. The messenger registration keeps
        /// ScrollWheelMode in step with later changes sent under the "ScrollWheelMode" token; that
        /// property raises no change notification.
        /// </summary>
        public DisplayImageViewModel(INavigateService ns)
        {
            SimpleEditCommand = new UICommand(SimpleEditCommandHandler);
            BackToViewCommand = new UICommand(BackToViewCommandHandler);
            YesCommand = new UICommand(YesCommandHandler);
            ClearCanvasCommand = new UICommand(ClearCanvasCommandHandler);
            SaveImageCommand = new UICommand(SaveImageCommandHandler);
            RevokeCommand = new UICommand(RevokeCommandHandler);
            EditCommand = new UICommand(EditCommandHandler);
            DeleteImgCommand = new UICommand(DeleteImgCommandHandler);
            ConversionCommand = new UICommand(ConversionCommandHandler);

            PreviewNextCommand = new UICommand(PreviewNextCommandHandler);
            PreviewPreviousCommand = new UICommand(PreviewPreviousCommandHandler);
            PrintCommand = new UICommand(Print);
            OCRCommand = new UICommand(OCRCommandHandler);
            RotateImageLeftCommand = new UICommand(OnRotateImageLeft);
            RotateImageRightCommand = new UICommand(OnRotateImageRight);
            ImageCroppingCommand = new UICommand(OpenImageCropping);
            RemoveWatermarkCommand = new UICommand(OpenRemoveWatermark);
            ResizeCommand = new UICommand(OpenResize);
            PlayerCommand = new UICommand(OnPlayer);

            CopyCommand = new UICommand(Copy);
            ConvertCommand = new RelayCommand<ConvertTypeEnum>(Convert);
            SaveAsCommand = new RelayCommand(SaveAs);
            OpenOcrWindowCommand = new UICommand<string>(OpenOcrWindow);
            OpenEditPageCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditPictureType>(OpenEditPage);

            EnlargedCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DisplayImageView>(Enlarged);
            NarrowCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<DisplayImageView>(Narrow);

            this.ns = ns;

            ShowThunbImage = AppManager.Current.DataManager.LocalStore.TryGet("ShowThunbImage", out bool isThunbImageShown) ? isThunbImageShown : false;
            LockingRatio = AppManager.Current.DataManager.LocalStore.TryGet("LockingRatio", out bool isRatioLocked) ? isRatioLocked : false;
            ShowAerialView = AppManager.Current.DataManager.LocalStore.Has("ShowImgMap") ? AppManager.Current.DataManager.LocalStore.Get<bool>("ShowImgMap") : true; //判断是否有 ShowImgMap key，如果没有则设置默认值为true，如果有则获取该值
            ScrollWheelMode = AppManager.Current.DataManager.LocalStore.TryGet("ScrollWheelMode", out bool scrollWheelMode) && scrollWheelMode;
            Messenger.Default.Register<bool>(this, "ScrollWheelMode", mode => ScrollWheelMode = mode);
            // The threshold is read only while both key conditions hold; otherwise
            // ViewPictrueCount stays 0.
            if (AppManager.Current.DataManager.LocalStore.Has("ViewPictrueCount") && !AppManager.Current.DataManager.LocalStore.Has("NoMoreShowScoreView"))
            {
                AppManager.Current.DataManager.LocalStore.TryGet("ViewPictrueCount", out ViewPictrueCount);
            }
        }
        private void RevokeCommandHandler()
        {
            // Undo goes through the Drawer's own UndoHelper, which exists only once Loaded has
            // run.
            Drawer.UndoHelper.Undo();
        }
        private void SaveImageCommandHandler()
        {
            // Non-VIP users are sent to the purchase page and nothing is saved. For other users
            // the grid's actual size is truncated to whole pixels before the dialog opens. That
            // size is used to render SaveImageGrid to PNG, so the image and drawings are saved as
            // laid out on screen. Any exception is only written to the console.
            try
            {
                AnalysisReportHelper.Report_SimpleImageEditSaveAsClick();
                if (!AppManager.Current.Account.User.IsVip)
                {
                    AnalysisReportHelper.Report_OpenVipPage("图片简易编辑","");
                    PayHelper.OpenVIP(PurchaseSetMenu.VIP, "图片简易编辑", Application.Current.MainWindow);
                    return;
                }
                int width = (int)this.displayImageView.SaveImageGrid.ActualWidth;
                int height = (int)this.displayImageView.SaveImageGrid.ActualHeight;
                int width1 = (int)ShowImage.Width;
                int height1 = (int)ShowImage.Height;
                var saveFileDialog = new SaveFileDialog
                {
                    Title = UIEx.GetAppString("SM_Dialog_SaveImage", "SaveImage"),
                    Filter = "PNG(*.png)|*.png",
                    FileName = string.Format("image_{0:yyyy-MM-dd_HH-mm-ss}.png", DateTime.Now),
                    DefaultExt = ".png",
                    AddExtension = true,
                    OverwritePrompt = true
                };
                var result = saveFileDialog.ShowDialog();
                // ShowDialog returns bool?, so both a cancel (false) and null end here.
                if (result != true)
                {                    
                    return;
                }
                var fileName = saveFileDialog.FileName;
                ExtensionMethod.SaveAsPng(this.displayImageView.SaveImageGrid, fileName, width, height);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

        }
        private void ClearCanvasCommandHandler()
        {
            Drawer.CleanPage();
        }
        private void YesCommandHandler()
        {
            // Same VIP gate as saving. Allowed users get SaveImageGrid, the image with its
            // drawing, on the clipboard.
            AnalysisReportHelper.Report_SimpleImageEditCopyClick();
            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage("图片简易编辑","");
                PayHelper.OpenVIP(PurchaseSetMenu.VIP, "图片简易编辑", Application.Current.MainWindow);
                return;
            }

            ExtensionMethod.CopyToClipboard(this.displayImageView.SaveImageGrid);
        }
        private void BackToViewCommandHandler()
        {
            // The canvas is cleared before the mode is left, so drawings do not carry over into
            // the next edit session.
            Drawer.CleanPage();
            this.IsSimpleEditMode = false;
        }

        private void SimpleEditCommandHandler()
        {
            this.IsSimpleEditMode = true;
        }
        private void OpenOcrWindow(string type)
        {
            // Only one window named "PictureOcr" is kept. An existing one is restored and brought
            // forward with its old view model, so it keeps the path it was opened with. A new one
            // is built for showImagePath and centred on the main window.
            AnalysisReportHelper.Report_OpenOcrWindow(type);
            var win = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "PictureOcr");
            if (win != null)
            {
                if (win.WindowState == WindowState.Minimized)
                {
                    win.WindowState = WindowState.Normal; // 取消最小化
                }

                win.Activate(); // 激活已存在的窗口
                return;
            }
            var vm = new OcrWindowViewModel(this.showImagePath);

            var window = new OcrWindow
            {
                Owner = Application.Current.MainWindow, // 正确设置 Owner
                WindowStartupLocation = WindowStartupLocation.CenterOwner,// 确保窗口居中
                DataContext = vm
            };
            window.Show();
        }
        private void Narrow(DisplayImageView view)
        {
            // Zoom(false) here and Zoom(true) in Enlarged act on the cimViewer of the view passed
            // as the command parameter, not on displayImageView.
            view.cimViewer.Zoom(false);
        }

        private void Enlarged(DisplayImageView view)
        {
            view.cimViewer.Zoom(true);
        }
        private void OpenEditPage(EditPictureType type)
        {
            // Reports the context-menu click under the page name, then opens or reuses the edit
            // window on the chosen tab.
            AnalysisReportHelper.ReportContextMenuClick("图片展示", type.ToString());
            OpenEditPicture(type);
        }

        private void SaveAs()
        {
            AnalysisReportHelper.ReportContextMenuClick("图片展示", "SaveAs");
            SaveFileDialog dialog = new SaveFileDialog { OverwritePrompt = true };
            var currentExtension = Path.GetExtension(showImagePath).ToLower();
            dialog.FileName = string.Format("{0:yyyyMMddHHmmss}{1}", DateTime.Now, currentExtension);
            // 定义支持的格式映射（扩展名 -> 描述）
            var formatDescriptions = new Dictionary<string, string>
            {
                {".jpeg", "jpeg文件(*.jpeg)"},
                {".jpg", "jpg文件(*.jpg)"},
                {".png", "png文件(*.png)"},
                {".bmp", "bmp文件(*.bmp)"},
                {".*", "所有文件(*.*)"}
            };
            // 动态生成过滤器：优先当前格式
            var filterEntries = new List<string>();
            // Example: for "a.png" the filter begins with "png文件(*.png)|*.png", and the remaining
            // formats follow. An extension outside the dictionary adds no leading entry.
            if (formatDescriptions.TryGetValue(currentExtension, out string currentDescription))
            {
                filterEntries.Add($"{currentDescription}|*{currentExtension}");
                formatDescriptions.Remove(currentExtension); // 避免重复
            }
            foreach (var pair in formatDescriptions)
            {
                filterEntries.Add($"{pair.Value}|*{pair.Key}");
            }
            // 设置动态过滤器
            dialog.Filter = string.Join("|", filterEntries);
            dialog.AddExtension = true;
            if (dialog.ShowDialog(Application.Current.MainWindow) == false)
            {
                return;
            }
            BitmapEncoder enc;
            var ext = Path.GetExtension(dialog.FileName);
            // The encoder is picked from the chosen name's extension exactly as typed. Only
            // lowercase .jpeg, .jpg, .png and .bmp get one; for any other extension nothing is
            // written.
            switch (ext)
            {
                case ".jpeg":
                case ".jpg":
                    enc = new JpegBitmapEncoder();
                    break;
                case ".png":
                    enc = new PngBitmapEncoder();
                    break;
                case ".bmp":
                    enc = new BmpBitmapEncoder();
                    break;
                default:
                    enc = null;
                    break;
            }
            if (enc != null)
            {
                // The picture is decoded from the file on disk, so a display-only rotation is not
                // part of the saved copy.
                BitmapImage image = new BitmapImage(new Uri(showImagePath));
                enc.Frames.Add(BitmapFrame.Create(image));
                using (var stream = new FileStream(dialog.FileName, FileMode.Create))
                {
                    enc.Save(stream);
                }
            }
        }

        private void Convert(ConvertTypeEnum type)
        {
            AnalysisReportHelper.ReportContextMenuClick("图片展示", type.ToString());
            OpenConvert(type);
        }

        private void Copy()
        {
            AnalysisReportHelper.ReportContextMenuClick("图片展示", "Copy");
            // Copies the file's decoded pixels rather than the screen, so display rotation and
            // zoom are not included.
            Clipboard.SetImage(new BitmapImage(new Uri(showImagePath)));
        }
        private void OnPlayer()
        {
            // A new slideshow window without an owner is opened on each call, starting from
            // showImagePath.
            var vm = new SlideshowWindowViewModel(this.showImagePath);

            var window = new SlideshowWindow
            {
                DataContext = vm
            };
            window.Show();
        }

        private void OpenResize()
        {
            // This and the watermark and cropping shortcuts below pass a fixed type to the shared
            // openers.
            OpenConvert(ConvertTypeEnum.Resize);
        }

        private void OpenRemoveWatermark()
        {
            OpenEditPicture(EditPictureType.RemoveWatermark);
        }

        private void OpenImageCropping()
        {
            OpenEditPicture(EditPictureType.Cropping);
        }
        private void OpenConvert(ConvertTypeEnum convertTypeEnum)
        {
            // Reuses one window named "ConvertMain". An open window gets a fresh
            // ConvertMainViewModel for the current path and type. Its DataContext is first set to
            // null, so the window passes through an empty context. A null path becomes the empty
            // string.
            string imgpath = ViewModelLocator.Instance.DispalyImage.showImagePath;
            var win = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "ConvertMain");
            if (win != null)
            {
                win.DataContext = null;
                var vm = new Converter.ViewModel.ConvertMainViewModel(imgpath == null ? "" : imgpath, convertTypeEnum);
                win.DataContext = vm;
                if (win.WindowState == WindowState.Minimized)
                {
                    win.WindowState = WindowState.Normal; // 取消最小化
                }

                win.Activate(); // 激活已存在的窗口
                return;
            }
            var viewmodel = new Converter.ViewModel.ConvertMainViewModel(imgpath == null ? "" : imgpath, convertTypeEnum);

            var window = new Converter.View.ConvertMainWindow
            {
                Owner = Application.Current.MainWindow, // 正确设置 Owner
                WindowStartupLocation = WindowStartupLocation.CenterOwner,// 确保窗口居中
                DataContext = viewmodel
            };
            window.Show();
        }
        private void OpenEditPicture(EditPictureType type)
        {
            // Reuses one "EditPicture" window. An open window only switches to the requested tab
            // and keeps its current picture. A new window is put on the tab and given the path
            // through its own view model's OnNavigated before it is shown.
            var win = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "EditPicture");
            if (win != null)
            {
                (win as EditPictureWindow).SelectedIndexChanged(type);

                if (win.WindowState == WindowState.Minimized)
                {
                    win.WindowState = WindowState.Normal; // 取消最小化
                }

                win.Activate(); // 激活已存在的窗口
                return;
            }

            var window = new EditPictureWindow()
            {
                Owner = Application.Current.MainWindow, // 正确设置 Owner
                WindowStartupLocation = WindowStartupLocation.CenterOwner,// 确保窗口居中
            };
            string imgpath = ViewModelLocator.Instance.DispalyImage.showImagePath;

            EditPictureWindowViewModel dc = (window.DataContext as EditPictureWindowViewModel);
            window.SelectedIndexChanged(type);
            dc.OnNavigated(imgpath);

            window.Show();
        }
        private void OnRotateImageRight()
        {
            // When the stored "RotateMode" is on, the file itself is turned 90 degrees clockwise
            // with ImageMagick, written back to the same path in PNG format and shown again, and
            // the display angle is left as is. Otherwise only CurrentImageActualRotate grows by
            // 90.
            var isRotate = AppManager.Current.DataManager.LocalStore.TryGet("RotateMode", out bool rotateMode) && rotateMode;
            if (isRotate)
            {
                AnalysisReportHelper.Report_General("RotateOrginalImageRight");
                // 加载原始位图
                using var image = new MagickImage(showImagePath);
                // The image is loaded before the try, so only rotate, write or conversion errors
                // fall back to the display-only rotation.
                try
                {
                    image.Rotate(90);
                    image.Format = MagickFormat.Png;
                    image.Write(showImagePath);
                    ShowImage = image.ToBitmapSource();
                }
                catch (Exception)
                {
                    CurrentImageActualRotate += 90;
                }
                return;
            }
            AnalysisReportHelper.Report_General("RotateImageRight");
            // The angle is not wrapped: four right turns give 360, and a left turn from 0 gives
            // -90.
            CurrentImageActualRotate += 90;
        }
        private void OnRotateImageLeft()
        {
            // Mirror of OnRotateImageRight: -90 degrees, counterclockwise, on the file or on the
            // display angle.
            var isRotate = AppManager.Current.DataManager.LocalStore.TryGet("RotateMode", out bool rotateMode) && rotateMode;
            if (isRotate)
            {
                AnalysisReportHelper.Report_General("RotateOrginalImageLeft");
                // 加载原始位图
                using var image = new MagickImage(showImagePath);
                try
                {
                    image.Rotate(-90);
                    image.Format = MagickFormat.Png;
                    image.Write(showImagePath);
                    ShowImage = image.ToBitmapSource();
                }
                catch (Exception)
                {
                    CurrentImageActualRotate -= 90;
                }
                return;
            }
            AnalysisReportHelper.Report_General("RotateImageLeft");
            CurrentImageActualRotate -= 90;
        }
        private void ConversionCommandHandler()
        {
            // Unlike OpenConvert, an open "ConvertMain" window is only brought forward and keeps
            // its old path. A new one starts with type 0, the enum's default value.
            var win = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "ConvertMain");
            if (win != null)
            {
                if (win.WindowState == WindowState.Minimized)
                {
                    win.WindowState = WindowState.Normal; // 取消最小化
                }

                win.Activate(); // 激活已存在的窗口
                return;
            }
            var vm = new Converter.ViewModel.ConvertMainViewModel(showImagePath == null ? "" : showImagePath, 0);

            var window = new Converter.View.ConvertMainWindow
            {
                Owner = Application.Current.MainWindow, // 正确设置 Owner
                WindowStartupLocation = WindowStartupLocation.CenterOwner,// 确保窗口居中
                DataContext = vm
            };
            window.Show();
        }

        private void OCRCommandHandler()
        {
        }

        #region DeleteImage

        async void DeleteImgCommandHandler()
        {
            // Asks for confirmation, then moves the file to the trash and removes it from both
            // fileImagePath and ThumbImageCollection. When no pictures remain, an empty path is
            // broadcast and the page goes to DefaultView; otherwise a neighbour is shown.
            // Exceptions inside the try end the handler with no message.
            AnalysisReportHelper.Report_General("DeleteImage");
            var result = await Dialog.Show<AskControl>()
                               .Initialize<AskViewModel>(v =>
                               {
                                   v.NoButtonContent = LanguageHelper.GetValue("No");
                                   v.YesButtonContent = LanguageHelper.GetValue("Yes");

                                   v.Title = LanguageHelper.GetValue("DeleteImage");
                                   v.Content = LanguageHelper.GetValue("DeleteTip1") + "“" + Path.GetFileName(showImagePath) + "”?" + LanguageHelper.GetValue("DeleteTip2");
                               })
                               .GetResultAsync<bool>();
            if (result)
            {
                try
                {
                    //当选中的文件被删除后，需要将它移除
                    int fileIndex = fileImagePath.FindIndex(image => image.ImageFile == showImagePath);
                    // The index was taken before the move, while showImagePath still matched an
                    // entry; the thumbnail lookup below also still uses that path.
                    MoveToTrashHelper.MoveToTrash(showImagePath);//执行删除操作
                    fileImagePath.RemoveAt(fileIndex);
                    ThumbImageCollection.Remove(ThumbImageCollection.FirstOrDefault(thumb => thumb.ImageFile == showImagePath));
                    if (fileImagePath.Count <= 0)
                    {
                        Messenger.Default.Send<string>(string.Empty, "ImagePath");
                        ns.NavigateTo(typeof(DefaultView).FullName);
                        return;
                    }
                    // The next picture now stands at the removed index, and one left is shown too.
                    FileIndex = fileIndex - 1;
                    // Example with four pictures and index 1 deleted: FileIndex becomes 0, and
                    // GetNextItem steps it to 1, the picture that used to follow. Deleting the
                    // last of three (index 2) gives FileIndex 1, which is the new last index, so
                    // GetNextItem wraps to 0. With one picture left, GetNextItem returns null and
                    // fileImagePath[0] is used.
                    ImageInfoModel imageInfo = GetNextItem(fileImagePath) ?? fileImagePath[0];

                    SwitchImageIndex(imageInfo);
                }
                catch (Exception e)
                {
                }
            }
        }

        #endregion

        private void EditCommandHandler()
        {
            // Hands the current path to EditView through the navigation service.
            ns.NavigateTo(typeof(EditView).FullName, showImagePath);
        }

        #region PreviewImage
        private void PreviewPreviousCommandHandler()
        {
            AnalysisReportHelper.Report_General("PreviewPrevious");
            if (this.IsSimpleEditMode) {
                return;
            }
            // Attempts are counted in PayHelper.ViewPictrueCount even when no picture changes.
            // Once the count reaches 80 percent of the threshold, the score view opens, and the
            // check repeats on each later attempt while both store keys stay as they are. Example:
            // a threshold of 10 gives 8.0, so the eighth attempt is the first to open it.
            PayHelper.ViewPictrueCount++;
            if (AppManager.Current.DataManager.LocalStore.Has("ViewPictrueCount") && !AppManager.Current.DataManager.LocalStore.Has("NoMoreShowScoreView"))
            {
                if (PayHelper.ViewPictrueCount >= ViewPictrueCount * 0.8)
                {
                    PayHelper.OpenScoreView();
                }
            }

            // Gets null for a list of one or none, which SwitchImageIndex ignores.
            ImageInfoModel imageInfo = GetPreviousItem(fileImagePath);
            SwitchImageIndex(imageInfo);
        }

        public ImageInfoModel GetPreviousItem(List<ImageInfoModel> list)
        {
            // FileIndex moves before the size check, so it changes even when null is returned.
            // Example with four pictures: from 1 it goes to 0 with the SwitchImageTip2 toast; from
            // 0 it wraps to 3 with SwitchImageTip3.
            ImageInfoModel[] images = list.ToArray();
            // Stepping back from the first item wraps to the last, and a FileIndex of -1 also
            // lands on the last. An empty list (the opened file matched no pattern) is treated like
            // a single item.
            if (FileIndex > 0)
            {
                FileIndex--;
            }
            else
            {
                FileIndex = list.Count - 1;
            }
            if (list.Count <= 1)
            {
                ShowInformationToastView(LanguageHelper.GetValue("SwitchImageTip1"));
                return null;
            }
            else if (FileIndex == 0)
            {
                ShowInformationToastView(LanguageHelper.GetValue("SwitchImageTip2"));
            }
            else if (FileIndex == list.Count - 1)
            {
                ShowInformationToastView(LanguageHelper.GetValue("SwitchImageTip3"));
            }

            return images[FileIndex];
        }
        private void ShowInformationToastView(string content)
        {
            // Information toast centred on the main window, with a dark background and white text,
            // used for the list-end and single-picture messages.
            ToastView.Show(Application.Current.MainWindow, content, new ToastOptions()
            {
                Icon = ToastIcons.Information,
                Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#18181A")!,
                Location = ToastLocation.OwnerCenter,
                Time = 1000,
                IconSize = 30,
                FontSize = 14,
                Foreground = Brushes.White
            });
        }

        private void PreviewNextCommandHandler()
        {
            AnalysisReportHelper.Report_General("PreviewNext");
            if (this.IsSimpleEditMode)
            {
                return;
            }
            // Same counting and score prompt as PreviewPreviousCommandHandler. Here the null
            // result is checked before switching.
            PayHelper.ViewPictrueCount++;
            if (AppManager.Current.DataManager.LocalStore.Has("ViewPictrueCount") && !AppManager.Current.DataManager.LocalStore.Has("NoMoreShowScoreView"))
            {
                if (PayHelper.ViewPictrueCount >= ViewPictrueCount * 0.8)
                {
                    PayHelper.OpenScoreView();
                }
            }
            ImageInfoModel imageInfo = GetNextItem(fileImagePath);
            if (imageInfo != null)
            {
                SwitchImageIndex(imageInfo);
            }

        }
        /// <summary>
        /// 下一张图片
        /// </summary>
        public ImageInfoModel GetNextItem(List<ImageInfoModel> list)
        {
            // Example with four pictures: from 2, FileIndex goes to 3 with the SwitchImageTip3
            // toast; from 3 it wraps to 0 with SwitchImageTip2. The picture at the new index is
            // returned.
            ImageInfoModel[] images = list.ToArray();

            // Stepping past the last item wraps to 0, and -1 also moves to 0. An empty list (the
            // opened file matched no pattern) is treated like a single item.
            if (FileIndex < images.Length - 1)
            {
                FileIndex++;
            }
            else
            {
                FileIndex = 0;
            }
            if (list.Count <= 1)
            {
                ShowInformationToastView(LanguageHelper.GetValue("SwitchImageTip1"));
                return null;
            }
            else if (FileIndex == 0)
            {
                ShowInformationToastView(LanguageHelper.GetValue("SwitchImageTip2"));
            }
            else if (FileIndex == list.Count - 1)
            {
                ShowInformationToastView(LanguageHelper.GetValue("SwitchImageTip3"));
            }

            return images[FileIndex];
        }
        #endregion

        #region 打印  

        private void Print()
        {
            // Keeps one "AdvancedPrinting" window. An open window is brought forward with its
            // existing ImagePath. Only a newly built window is reported and given showImagePath on
            // its view model before it is shown.
            var win = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == "AdvancedPrinting");
            if (win != null)
            {
                if (win.WindowState == WindowState.Minimized)
                {
                    win.WindowState = WindowState.Normal; // 取消最小化
                }

                win.Activate(); // 激活已存在的窗口
                return;
            }
            AnalysisReportHelper.Report_OpenPrint();
            var window = new AdvancedPrintingWindow
            {
                Owner = Application.Current.MainWindow, // 正确设置 Owner
                WindowStartupLocation = WindowStartupLocation.CenterOwner,// 确保窗口居中
            };
            ((AdvancedPrintingWindowViewModel)window.DataContext).ImagePath = this.showImagePath;
            window.Show();
        }

        #endregion

        public void OnNavigated(object param)
        {
            // 路径先行记下，右键菜单等操作在加载完成前即可读到
            if (param is string navigatedPath)
            {
                showImagePath = navigatedPath;
            }
            // Loading goes to a thread-pool task that the caller does not await. LoadImage does
            // its work synchronously on that task and reaches the UI only through
            // Dispatcher.Invoke. A parameter that is not a string loads nothing.
            Task.Run(async () =>
            {
                if (param is string path)
                {
                    await LoadImage(path);
                }
            });
        }

        public void LoadDragFile(string filePath)
        {
            // Missing files are ignored. A file whose uppercase extension is in
            // SetAssoicateService.cadExtension goes to CADImageView. Any other file loads on the
            // calling thread, and the returned task is not awaited.
            if (File.Exists(filePath))
            {
                if (SetAssoicateService.cadExtension.Contains(Path.GetExtension(filePath).ToUpper()))
                {
                    ns.NavigateTo(typeof(CADImageView).FullName, filePath);
                    return;
                }
                LoadImage(filePath);
            }
        }

        private void SwitchImageIndex(ImageInfoModel ImageInfo)
        {
            // Shows one fileImagePath entry. A CDR entry may be decoded from its extracted
            // preview, while showImagePath and FileIndex still use the entry's own path. Only
            // MagickException falls back to the placeholder image.
            try
            {
                if (ImageInfo == null)
                {
                    return;
                }
                string filePath = ImageInfo.ImageFile;
                // A false result ends the switch without touching showImagePath, FileIndex or the
                // display.
                if (!CDRFilePreprocess(ref filePath))
                {
                    return;
                }
                showImagePath = ImageInfo.ImageFile;
                FileIndex = fileImagePath.FindIndex(image => image.ImageFile == showImagePath);
                // GIF, HEIF, HEIC and JXL pictures hide the template's "Removewatermark" button,
                // and every other extension shows it. The check uses filePath, so a CDR shown
                // through its PNG preview keeps the button.
                if(Path.GetExtension(filePath).Equals(".gif",StringComparison.OrdinalIgnoreCase)
                    || Path.GetExtension(filePath).Equals(".heif",StringComparison.OrdinalIgnoreCase)
                    || Path.GetExtension(filePath).Equals(".heic",StringComparison.OrdinalIgnoreCase)
                    || Path.GetExtension(filePath).Equals(".jxl", StringComparison.OrdinalIgnoreCase))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FindChild<Button>(displayImageView.cimViewer, "Removewatermark").Visibility = Visibility.Collapsed;
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FindChild<Button>(displayImageView.cimViewer, "Removewatermark").Visibility = Visibility.Visible;
                    });
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Image image = FindChild<Image>(displayImageView.cimViewer, "PART_ImageMain");
                    // A GIF animates through ImageBehavior on the main Image, while ShowImage gets
                    // the single frame that MagickImage decodes. For other formats the animation
                    // is cleared first, so an earlier GIF stops playing, and both ShowImage and
                    // the Image get the decoded bitmap.
                    if (Path.GetExtension(filePath).Equals(".gif", StringComparison.OrdinalIgnoreCase))
                    {
                        BitmapImage gifSource = new BitmapImage();
                        gifSource.BeginInit();
                        gifSource.UriSource = new Uri(filePath);
                        gifSource.EndInit();
                        AnimatedImage.Wpf.ImageBehavior.SetAnimatedSource(image, gifSource);
                        using var magickImage = new MagickImage(filePath);

                        ShowImage = magickImage.ToBitmapSource();
                    }
                    else
                    {
                        AnimatedImage.Wpf.ImageBehavior.SetAnimatedSource(image, null);
                        using var magickImage = new MagickImage(filePath);
                        ShowImage = magickImage.ToBitmapSource();
                        image.Source = magickImage.ToBitmapSource();
                    }
                });
                // The entry's own path is broadcast, then its stored angle is restored.
                // showImagePath was already updated, so the setter writes the angle back to the
                // same entry.
                Messenger.Default.Send<string>(showImagePath, "ImagePath");
                CurrentImageActualRotate = ImageInfo.Rotation;
                if (!LockingRatio)
                {
                    ShowSmallImgInternal = false;
                }
            }
            catch (MagickException)
            {
                SetDefaultImage();
            }
        }

        private Task LoadImage(string path)
        {         
            // Runs synchronously and returns an already completed task. The steps are: report,
            // wait for the view, CDR check, button visibility, folder scan into a new list and
            // thumbnails, then decode and display. Any exception is reported with the file's
            // extension, name and message and replaced by the placeholder image.
            try
            {
                AnalysisReportHelper.Report_OpenAllImage(Path.GetExtension(path), Path.GetFileNameWithoutExtension(path));
                // Polls every 100 ms until Loaded has stored the view, blocking the current thread
                // meanwhile; from OnNavigated that is a pool thread.
                while (displayImageView == null)
                {
                    Thread.Sleep(100);
                }
                // An empty or null path skips all loading and leaves the current display.
                if (!String.IsNullOrEmpty(path))
                {
                    if (!CDRFilePreprocess(ref path))
                    {
                        return Task.CompletedTask;
                    }
                    if (Path.GetExtension(path).Equals(".gif", StringComparison.OrdinalIgnoreCase)
                        || Path.GetExtension(path).Equals(".heif", StringComparison.OrdinalIgnoreCase)
                        || Path.GetExtension(path).Equals(".heic", StringComparison.OrdinalIgnoreCase)
                        || Path.GetExtension(path).Equals(".jxl", StringComparison.OrdinalIgnoreCase))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FindChild<Button>(displayImageView.cimViewer, "Removewatermark").Visibility = Visibility.Collapsed;
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FindChild<Button>(displayImageView.cimViewer, "Removewatermark").Visibility = Visibility.Visible;
                        });
                    }
                    // After CDRFilePreprocess, path may be the extracted preview. In that case
                    // showImagePath and the scanned folder are those of the preview rather than of
                    // the .cdr file.
                    showImagePath = path;
                    // The position stays unknown until the delayed lookup below; meanwhile next
                    // goes to the first picture and previous to the last.
                    FileIndex = -1;
                    //更新路径下该目录的图片列表
                    var DirectoryFilePath = Path.GetDirectoryName(showImagePath);
                    List<ImageInfoModel> newFileImagePath = new List<ImageInfoModel>();
                    // There is one directory scan per pattern, so the list is grouped in the order
                    // of suffix rather than sorted by name: every APNG comes before every ART, and
                    // so on. Matching ignores case, and a three-letter pattern such as *.TIF also
                    // returns extensions that only begin with it, such as .tiff (*.JPE finds .jpeg too: a file
                    // already listed is not added again).
                    var listedFiles = new HashSet<string>();
                    foreach (var Format in suffix)
                    {
                        var extenfimagesPath = Directory.GetFiles(DirectoryFilePath, Format, SearchOption.TopDirectoryOnly);
                        newFileImagePath.AddRange(extenfimagesPath.Where(listedFiles.Add).Select(file => new ImageInfoModel { ImageFile = file ,Rotation = 0}));
                    }
                    // Set before fileImagePath is replaced, so it writes 0 into the old list; the
                    // new entries already start at 0.
                    CurrentImageActualRotate = 0;

                    fileImagePath = newFileImagePath;
                    ThumbImageCollection = new ObservableCollection<ImageInfoModel>(fileImagePath.Select(p => new ImageInfoModel
                    {
                        ImageFile = p.ImageFile,
                        ThumbnailSource = null,
                        Rotation = p.Rotation
                    }));
                    // The position is looked up on another task 300 ms later, using whatever
                    // showImagePath holds by then.
                    Task.Run(() =>
                    {
                        Task.Delay(300).Wait();
                        FileIndex =  fileImagePath.FindIndex(image => image.ImageFile == showImagePath);
                    });

                    // Files of 7 bytes or less are still listed, but they are not decoded, shown
                    // or broadcast.
                    if (new FileInfo(path).Length > 7)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Image image = FindChild<Image>(displayImageView.cimViewer, "PART_ImageMain");
                            if (Path.GetExtension(path).Equals(".gif", StringComparison.OrdinalIgnoreCase))
                            {
                                BitmapImage gifSource = new BitmapImage();
                                gifSource.BeginInit();
                                gifSource.UriSource = new Uri(path);
                                gifSource.EndInit();
                                AnimatedImage.Wpf.ImageBehavior.SetAnimatedSource(image, gifSource);
                                using var magickImage = new MagickImage(path);
                                ShowImage = magickImage.ToBitmapSource();
                            }
                            else
                            {
                                AnimatedImage.Wpf.ImageBehavior.SetAnimatedSource(image, null);
                                using var magickImage = new MagickImage(path);
                                ShowImage = magickImage.ToBitmapSource();
                                image.Source = magickImage.ToBitmapSource();
                            }
                        });
                        Messenger.Default.Send<string>(showImagePath, "ImagePath");
                    }

                    if (!LockingRatio)
                    {
                        ShowSmallImgInternal = false;
                    }
                }
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_OpenImageFailed(Path.GetExtension(path), Path.GetFileNameWithoutExtension(path), ex.Message);
                SetDefaultImage();
            }
            return Task.CompletedTask;
        }



        /// <summary>
        /// 主要用于快速获取XAML中模板部件，获取视觉树上制定附加属性的名称
        /// </summary>
        /// <typeparam name="T">要获取的模板部件类型，控件或模板中任意内容</typeparam>
        /// <param name="parent">顶层面板</param>
        /// <param name="childName">子控件属性名</param>
        /// <returns>子控件或模板部件</returns>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            // Depth-first search in visual order: each child is tested before its own subtree and
            // before later siblings, and the first match is returned. A child of type T with
            // another name is still searched below. Only FrameworkElement names are compared, and
            // a null parent gives null.
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T childType)
                {
                    if ((child as FrameworkElement)?.Name == childName)
                    {
                        return (T)child;
                    }
                }
                var subResult = FindChild<T>(child, childName);
                if (subResult != null)
                {
                    return subResult;
                }
            }
            return null;
        }

        public bool CDRFilePreprocess(ref string filePath)
        {
            try
            {
                // Returns true with filePath unchanged for missing and non-CDR files. A CDR is
                // opened as a ZIP archive into a new GUID-named folder under the temp path.
                // filePath is swapped for previews/thumbnail.png when that entry exists; otherwise
                // the .cdr path stays. Logged-in VIP users get this every time, and others get one
                // use, counted under "CDRUseTime".
                if (File.Exists(filePath) && Path.GetExtension(filePath).Equals(".CDR", StringComparison.OrdinalIgnoreCase))
                {
                    //CDR文件的预览图
                    if (AppManager.Current.Account.IsLogin && AppManager.Current.Account.User.IsVip)
                    {
                        string fileFolderTemp = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}");
                        ZipFile.ExtractToDirectory(filePath, fileFolderTemp);
                        var pngString = Path.Combine(fileFolderTemp, "previews", "thumbnail.png");
                        if (File.Exists(pngString))
                        {
                            filePath = pngString;
                        }
                    }
                    else
                    {
                        // Example: with no stored count, 0 < 1, so the preview is extracted and
                        // the count set to 1; from then on this branch returns false. The count
                        // rises even when the archive held no preview, but not when extraction
                        // throws, since Set comes after it.
                        int usetime = AppManager.Current.DataManager.LocalStore.GetOrDefault<int>("CDRUseTime", () => 0);
                        if (usetime < 1)
                        {
                            string fileFolderTemp = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}");
                            ZipFile.ExtractToDirectory(filePath, fileFolderTemp);
                            var pngString = Path.Combine(fileFolderTemp, "previews", "thumbnail.png");
                            if (File.Exists(pngString))
                            {
                                filePath = pngString;
                            }
                            AppManager.Current.DataManager.LocalStore.Set<int>("CDRUseTime", ++usetime);
                        }
                        else
                        {
                            return false;
                        }
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                // An extraction error shows the placeholder and returns false, so the caller stops
                // as well.
                SetDefaultImage();
                return false;
            }

        }
        private void SetDefaultImage()
        {
            // Shows the packaged placeholder image, clears showImagePath so later commands read
            // null, and shows a warning growl. fileImagePath and FileIndex are left as they are.
            string imageSource = "pack://application:,,,/PictureViewer;component/Resources/Icons/缺省图@2x.png";
            BitmapImage backImage = new BitmapImage();
            backImage.BeginInit();
            backImage.UriSource = new Uri(imageSource);
            backImage.EndInit();
            // 加载失败可能发生在后台线程，冻结后界面线程才能使用
            backImage.Freeze();
            ShowImage = backImage;
            showImagePath = null;
            Growl.Warning(new GrowlInfo
            {
                WaitTime = 3,
                ShowDateTime = false,
                Message = LanguageHelper.GetValue("FileNotValid")
            });
        }
        #endregion

        public void OnVisibleItemsChanged(IList<int> visibleIndices)
        {
            // Receives the thumbnail list's visible indices. Out-of-range indices are skipped, and
            // each valid item is queued for ThumbImageLoader. The active set is replaced by the
            // visible file paths before the processor starts and the cache is cleaned, so both
            // calls run with only those files active. A repeated index queues its item twice but
            // adds its path once.
            if (ThumbImageCollection == null)
                return;

            var newActiveItems = new HashSet<string>();

            foreach (var index in visibleIndices)
            {
                if (index >= 0 && index < ThumbImageCollection.Count)
                {
                    var item = ThumbImageCollection[index];
                    newActiveItems.Add(item.ImageFile);
                    ThumbImageLoader._thumbnailQueue.Enqueue(item);
                }
            }
            ThumbImageLoader._activeItems.Clear();
            ThumbImageLoader._activeItems.UnionWith(newActiveItems);
            ThumbImageLoader.StartThumbnailProcessor();
            ThumbImageLoader.CleanupCache();
        }


    }
}
