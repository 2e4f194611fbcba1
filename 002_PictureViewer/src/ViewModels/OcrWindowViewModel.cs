/*
 * Backs the OCR window. An image can arrive through the constructor, the open-file dialog or a
 * file dropped on the window, and ImageMagick decodes it into ShowImage; the image's folder
 * becomes the default export folder. StartOcr re-encodes ShowImage as PNG, sends it to the OCR
 * interface tool and writes the returned text straight into the window's text box. Copy, export
 * and delete all work on that box rather than on OcrContent, and the box is only known once the
 * Loaded command has run. Copy, export and every recognition after the first are gated on the
 * account's VIP flag.
 */
using System;
using System.Printing;
using System.Windows.Media.Imaging;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using PictureViewer.Analysis;
using PictureViewer.Converter.Tools;
using PictureViewer.Enums;
using PictureViewer.Helper;
using PictureViewer.Models;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using PictureViewer.View;
using PictureViewer.View.Toast;
using PictureViewer.Windows;
using Torlavex.AppBase.Account;
using ImageMagick;
using System.Security.Policy;
using Torlavex.UI.Mvvm;
using MessageBox = HandyControl.Controls.MessageBox;

namespace PictureViewer.ViewModels
{
    public class OcrWindowViewModel : UIVm
    {
        /// <summary>
        /// Text box taken from the window in OnLoaded. It holds the recognised text and is what
        /// copy and export read.
        /// </summary>
        private TextBox tbOcrContent;
        /// <summary>
        /// Path of the last image that decoded successfully; its file name without extension names
        /// exported files.
        /// </summary>
        private string currentImagePath;

        private ImageSource showImage;

        public ImageSource ShowImage
        {
            get { return showImage; }
            set { SetValue(ref showImage, value); }
        }

        /// <summary>
        /// Export folder. Each successful load resets it to the image's own folder, and
        /// ChangeSaveFolder replaces it.
        /// </summary>
        private string saveCustomPath;

        public string SaveCustomPath
        {
            get { return saveCustomPath; }
            set { SetValue(ref saveCustomPath, value); }
        }


        private string ocrContent;

        public string OcrContent
        {
            get { return ocrContent; }
            set { SetValue(ref ocrContent, value); }
        }

        private bool hasImageSource;

        public bool HasImageSource
        {
            get { return hasImageSource; }
            set { SetValue(ref hasImageSource, value); }
        }

        /// <summary>
        /// Set only after a recognition finishes without an exception; cleared on delete and on
        /// every image change.
        /// </summary>
        private bool hasOcrContent;

        public bool HasOcrContent
        {
            get { return hasOcrContent; }
            set { SetValue(ref hasOcrContent, value); }
        }

        /// <summary>
        /// Only Word and TXT produce a file; any other value makes Export do nothing.
        /// </summary>
        private OcrExportType ocrExportType;

        public OcrExportType OcrExportType
        {
            get { return ocrExportType; }
            set
            {
                SetValue(ref ocrExportType, value);
            }
        }

        public ICommand LoadedCommand { get; private set; }
        public ICommand StartOcrCommand { get; private set; }
        public ICommand OpenImageCommand { get; private set; }

        public ICommand CopyCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ChangeSaveFolderCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }

        /// <summary>
        /// The image loads before OnLoaded has run, so the text box is still null here; ChangeImage
        /// skips clearing it and only resets the flags.
        /// </summary>
        public OcrWindowViewModel(string imagePath)
        {
            if (!string.IsNullOrEmpty(imagePath))
            {
                ChangeImage(imagePath);
            }
            LoadedCommand = new UICommand<OcrWindow>(OnLoaded);
            StartOcrCommand = new UICommand(StartOcr);
            OpenImageCommand = new UICommand(OpenImage);
            CopyCommand = new UICommand(Copy);
            DeleteCommand = new UICommand(Delete);
            ChangeSaveFolderCommand = new UICommand(ChangeSaveFolder);
            ExportCommand = new UICommand(Export);
        }

        /// <summary>
        /// Writes the text box content into SaveCustomPath under the image's base name, so scan.png
        /// exported as Word becomes scan.doc and as TXT becomes scan.txt. Any exception shows the
        /// failure toast instead of the success toast.
        /// </summary>
        private void Export()
        {
            AnalysisReportHelper.Report_OcrExportClick();
            // The click is reported before the VIP check, so clicks by non-VIP users are still
            // counted.
            if (!IsVip("导出"))
                return;
            // Nothing is written while there is no text yet or the window has not loaded.
            if (string.IsNullOrEmpty(tbOcrContent?.Text))
                return;
            try
            {
                string saveFilePath = string.Empty;
                switch (OcrExportType)
                {
                    case OcrExportType.Word:
                        // The WinForms RichTextBox only serves as an RTF writer: the plain text
                        // goes in and is saved as RichText, so the .doc file holds RTF content.
                        var rtb = new System.Windows.Forms.RichTextBox();
                        //将富文本框的Text文本输出到richTextBox文本对象中
                        rtb.AppendText(tbOcrContent.Text);
                        saveFilePath = Path.Combine(SaveCustomPath, Path.GetFileNameWithoutExtension(currentImagePath) + ".doc");
                        //以富文本格式保存文件
                        rtb.SaveFile(saveFilePath, System.Windows.Forms.RichTextBoxStreamType.RichText);
                        ToastView.Show(LanguageHelper.GetValue("ExportSuccess"));
                        break;
                    case OcrExportType.TXT:
                        saveFilePath = Path.Combine(SaveCustomPath, Path.GetFileNameWithoutExtension(currentImagePath) + ".txt");
                        System.IO.File.WriteAllText(saveFilePath, tbOcrContent.Text, Encoding.Default);
                        ToastView.Show(LanguageHelper.GetValue("ExportSuccess"));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                ToastView.Show(LanguageHelper.GetValue("ExportFailed"));
            }
        }

        /// <summary>
        /// The dialog result is not read. An empty SelectedPath, as after cancelling a dialog that
        /// started with none, keeps the current folder.
        /// </summary>
        public void ChangeSaveFolder()
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.ShowNewFolderButton = false;
            folderDialog.RootFolder = Environment.SpecialFolder.Desktop;
            folderDialog.ShowDialog();
            if (folderDialog.SelectedPath == string.Empty)
                return;
            SaveCustomPath = folderDialog.SelectedPath;
        }

        /// <summary>
        /// Clears the text and the image, but currentImagePath and SaveCustomPath keep their values
        /// for later exports.
        /// </summary>
        private void Delete()
        {
            tbOcrContent?.Clear();
            ShowImage = null;
            HasImageSource = false;
            HasOcrContent = false;
        }

        private void Copy()
        {
            AnalysisReportHelper.Report_OcrCopy();
            if (!IsVip("复制内容"))
                return;
            System.Windows.Clipboard.SetText(tbOcrContent?.Text);
        }

        /// <summary>
        /// Captures the window's text box and registers OcrDropDownFile for files dropped onto the
        /// window.
        /// </summary>
        private void OnLoaded(OcrWindow window)
        {
            tbOcrContent = window.tbOcrContent;
            new DropDownFileIgnoreAdminHelper<OcrWindow>(window).AddDropDownFileHandler(window, OcrDropDownFile);
        }

        /// <summary>
        /// Only the first dropped file is used, and only if its extension is in the image list, so
        /// CAD extensions that the open dialog allows are refused here.
        /// </summary>
        private void OcrDropDownFile(object sender, DropDownEventArgs e)
        {
            if (CheckFileCanAdd(e.Files.FirstOrDefault()))
                ChangeImage(e.Files.FirstOrDefault());
        }

        /// <summary>
        /// The stored trial count gates access: once it is above zero, non-VIP users are sent to
        /// the purchase page instead. The count rises after each run that ends without an
        /// exception, including runs that return the failure message.
        /// </summary>
        private async void StartOcr()
        {
            AnalysisReportHelper.Report_StartOcrClick();
            _ = Torlavex.AppBase.StoreEx.TryGet(Torlavex.AppBase.AppManager.Current.DataManager.LocalStore, "OcrTrialCount", out int ocrTrialCount);
            if (ocrTrialCount > 0)
            {
                if (!IsVip("开始识别"))
                    return;
            }
            try
            {
                // The old result is cleared before the request starts, so stale text does not stay
                // visible while it runs.
                tbOcrContent.Clear();
                string OCRResult = string.Empty;
                await Task.Run(async () =>
                {
                    // Stays null when ShowImage is not a BitmapSource, for example after Delete.
                    // No request is sent then, the box stays empty, yet HasOcrContent still
                    // becomes true and the count still rises.
                    byte[] bytes = null;
                    // The image is encoded inside the dispatcher call because the BitmapSource
                    // belongs to the UI thread and can only be read there; it is sent from this
                    // worker thread, so the window stays responsive during the request.
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        var bitmapImage = showImage as BitmapSource;
                        if (bitmapImage != null)
                        {
                            using (var stream = new MemoryStream())
                            {
                                PngBitmapEncoder encoder = new PngBitmapEncoder();
                                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                                encoder.Save(stream);
                                bytes = stream.ToArray();
                            }
                        }
                    }).Task;
                    if (bytes != null)
                    {
                        var options = new Dictionary<string, object>
                        {
                            { "paragraph", true }
                        };
                        int resultCode = 0;
                        BaiduOCRInterfaceTool.RequestToOCRInterface(bytes, options, out OCRResult, out resultCode);
                        // A non-zero result code replaces any returned text with a fixed failure
                        // message, which is shown in the box like a result.
                        if (resultCode != 0)
                        {
                            OCRResult = "识别失败，请重试或联系客服";
                        }
                    }
                });
                // The command runs on the UI thread, so the await resumes there and the text box
                // may be touched directly.
                tbOcrContent.Text = OCRResult;
                HasOcrContent = true;
                Torlavex.AppBase.AppManager.Current.DataManager.LocalStore.Set("OcrTrialCount", ++ocrTrialCount);
            }
            catch (Exception e)
            {
                HasOcrContent = false;
            }
        }

        /// <summary>
        /// Decodes the file with ImageMagick and converts it to a BitmapSource before the
        /// MagickImage is disposed. On failure only HasImageSource is reset, so the previous image
        /// and path remain. The finally block clears the text in both cases.
        /// </summary>
        private void ChangeImage(string filePath)
        {
            AnalysisReportHelper.Report_OcrOpenImage(Path.GetExtension(filePath));
            try
            {
                using (var image = new MagickImage(filePath))
                {
                    ShowImage = image.ToBitmapSource();
                    currentImagePath = filePath;
                    SaveCustomPath = Path.GetDirectoryName(currentImagePath);
                    HasImageSource = true;
                }
            }
            catch (Exception e)
            {
                HasImageSource = false;
            }
            finally
            {
                tbOcrContent?.Clear();
                HasOcrContent = false;
            }
        }

        /// <summary>
        /// The filter joins each extension list with ";*". If the image list held .JPG and .PNG,
        /// the first entry would read "Image File|*.JPG;*.PNG". A file chosen here skips
        /// CheckFileCanAdd, so a CAD file goes straight to ImageMagick.
        /// </summary>
        private void OpenImage()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = LanguageHelper.GetValue("SelectPicture"),
                Filter = "Image File|*" +
                         string.Join(";*", SetAssoicateService.extension) +
                         "|" + "Cad File|*" +
                         string.Join(";*", SetAssoicateService.cadExtension), //设置文件类型过滤
                FilterIndex = 1,                                    //设置默认文件类型显示顺序
                Multiselect = false,                                 //不允许多选
                RestoreDirectory = true                           //还原当前路径
            };
            if (openFileDialog.ShowDialog() != true)
                return;
            try
            {
                ChangeImage(openFileDialog.FileName);
            }
            catch
            {
            }
        }

        #region PayHelper

        /// <summary>
        /// Returns true for VIP accounts. Otherwise it reports the attempt, opens the purchase page
        /// owned by the main window with a label built from the fixed prefix plus function, and
        /// returns false.
        /// </summary>
        private bool IsVip(string function)
        {
            if (!Torlavex.AppBase.AppManager.Current.Account.User.IsVip)
            {
                // 付费埋点
                AnalysisReportHelper.Report_OpenVipPage("文字识别", function);
                PayHelper.OpenVIP(PurchaseSetMenu.VIP, "文字识别" + function, Application.Current.MainWindow);
                return false;
            }
            return true;
        }

        #endregion
        #region CadHelper
        /// <summary>
        /// Compares the upper-cased extension, including its dot, against the image list, so
        /// matching depends on that list storing upper-case entries. A null path gives a null
        /// extension, and the call then throws.
        /// </summary>
        public bool CheckFileCanAdd(string path)
        {
            var extension = Path.GetExtension(path);
            //是图片
            if (SetAssoicateService.extension.Contains(extension.ToUpper()))
            {
                return true;
            }
            return false;

        }
        #endregion
    }
}
