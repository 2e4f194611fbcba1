/*
 * Keeps the list of pictures to watermark and writes each one out. Files enter through the file
 * dialog or as a single path. The collection's change event keeps ImageTaskCount equal to the list
 * size. EditWatermark hands the whole list to the modal detail window. The start commands queue
 * OnExecute for each model on the base task queue, and OnExecute picks the save path, encodes the
 * model's ShowImage as PNG on the UI thread and writes it through Magick.NET. Only VIP users can
 * start the whole list at once.
 */
using GalaSoft.MvvmLight.Command;
using ImageMagick;
using Torlavex.AppBase;
using PictureViewer.Analysis;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Helper;
using PictureViewer.Converter.Models;
using PictureViewer.Converter.Util;
using PictureViewer.Converter.View;
using PictureViewer.Tool.Help;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PictureViewer.Converter.ViewModel
{
    /// <summary>
    /// 水印: the queued pictures are watermarked in the detail window and each is written as shown there.
    /// </summary>
    public class WatermarkViewModel : ConvertBaseViewModel<WatermarkModel>
    {
        private WatermarkModel _selectWatermarkModel;

        public override ConvertTypeEnum CurrentConvertType { get; set; } = ConvertTypeEnum.Watermark;

        public ObservableCollection<WatermarkModel> WatermarkModels { get; set; } = new ObservableCollection<WatermarkModel>();

        public WatermarkViewModel()
        {
            EditWatermarkCommand = new RelayCommand(EditWatermark);
            // Removing the handler before adding it leaves a single subscription.
            WatermarkModels.CollectionChanged -= CollectionChanged;
            WatermarkModels.CollectionChanged += CollectionChanged;
        }

        public RelayCommand EditWatermarkCommand { get; set; }

        public WatermarkModel SelectWatermarkModel
        {
            get => _selectWatermarkModel;
            set { _selectWatermarkModel = value; RaisePropertyChanged(nameof(SelectWatermarkModel)); }
        }

        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs on every add, remove and clear, so the count also follows DeleteSingleTask and
            // ClearCollection, which do not set it themselves.
            ImageTaskCount = WatermarkModels.Count();
        }

        private void EditWatermark()
        {
            // With no pictures, no window opens.
            if (WatermarkModels.Count() == 0)
            {
                return;
            }
            // ShowDialog blocks until the detail window closes. The detail view model gets the
            // live collection. Owner is the first open ConvertMainWindow, or null when none is
            // open.
            new WatermarkDetailWindow(new WatermarkDetailViewModel(WatermarkModels)) { Owner = Application.Current.Windows.OfType<ConvertMainWindow>().FirstOrDefault() }.ShowDialog();
        }

        public override void AddFile(string path)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("水印", "添加文件", "", "");
                // A path that is not an existing file adds nothing, and neither does one that
                // CheckFileCanAdd refuses; the count is refreshed either way.
                if (File.Exists(path))
                {
                    if (!CheckFileCanAdd(path))
                    {
                        return;
                    }
                    WatermarkModels.Add(new WatermarkModel(path));
                }
                ImageTaskCount = WatermarkModels.Count();
            }
            catch (Exception ex)
            {
                // Errors are reported and not rethrown, so the caller sees no failure.
                AnalysisReportHelper.Report_ConvertRelatedEvents("水印", "添加文件", "异常", ex.Message);
            }
        }

        public override void AddFile()
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("水印", "添加文件", "", "");
                if (OpenFileOfd.ShowDialog() == true)
                {
                    // Each selected file that still exists is added, in the dialog's order.
                    foreach (string filePath in OpenFileOfd.FileNames)
                    {
                        if (File.Exists(filePath))
                        {
                            WatermarkModels.Add(new WatermarkModel(filePath));
                        }
                    }
                }
                ImageTaskCount = WatermarkModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("水印", "添加文件", "异常", ex.Message);
            }
        }

        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("水印", "清空", "", "");
            WatermarkModels.Clear();
        }

        public override void DeleteSingleTask(WatermarkModel model)
        {
            WatermarkModels.Remove(model);
        }

        /// <summary>
        /// Writes the picture as the detail window left it, in the format of the save path's extension.
        /// </summary>
        public override void OnExecute(WatermarkModel model)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("水印", "开始", "", "");
                // The state moves from Executing to either ExecuteSucceed or ExecuteFailed.
                // Set_PvcValue comes first, and Set_PvcCompleteState ends both the success and the
                // failure path.
                model.TaskState = TaskState.Executing;
                model.Set_PvcValue();
                // With Custom, the source file name goes into SaveCustomPath before
                // GetNewPathForDupes; for example, C:\Out and photo.jpg give C:\Out\photo.jpg.
                // With SourceFile, it starts from the source path itself. Any other folder type
                // leaves SaveFilePath unchanged.
                switch (CurrentSaveFolderType)
                {
                    case SaveFolderEnum.Custom:
                        model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(SaveCustomPath, model.SourceFileName));
                        break;
                    case SaveFolderEnum.SourceFile:
                        model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(model.SourceFilePath);
                        break;
                }
                // The watermarked bitmap belongs to the UI thread, so it is encoded there.
                byte[] png = Application.Current.Dispatcher.Invoke(() =>
                {
                    using var stream = new MemoryStream();
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create((BitmapSource)model.ShowImage));
                    encoder.Save(stream);
                    return stream.ToArray();
                });
                // A save path ending in .jpg therefore gets JPEG data; PNG is only the lossless
                // step in between.
                using (var image = new MagickImage(png))
                {
                    image.Write(model.SaveFilePath);
                }
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteSucceed;
                AnalysisReportHelper.Report_ConvertRelatedEvents("水印", "结束", "成功", "");
            }
            catch (Exception ex)
            {
                // Any failure, including during encoding or writing, lands here and marks the
                // model failed.
                AnalysisReportHelper.Report_ConvertRelatedEvents("水印", "结束", "异常", ex.Message);
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteFailed;
            }
        }

        public override void StartSingleTask(WatermarkModel model)
        {
            // Only an action is queued here. OnExecute runs for the captured model when the queue
            // reaches it.
            _taskQueue.Add(new TaskAction(p => OnExecute(model)));
        }

        public override void StartAllTask()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("水印", "批量修改", "", "");
            // Non-VIP users are sent to the VIP page and no task is queued. StartSingleTask on its
            // own has no such check.
            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage("水印", "批量修改");
                Main.OpenIntegralAction?.Invoke("VIP", "水印批量修改");
                return;
            }
            // Every model in the list is queued, including ones that have already finished.
            foreach (var model in WatermarkModels)
            {
                StartSingleTask(model);
            }
        }
    }
}
