/*
 * Compresses image files with Magick.NET, using one of two strategies, size-first or
 * quality-first, chosen from CompressionTypeModels. Files are added to CompressModels by path or
 * through the base class dialog, and the CollectionChanged handler keeps ImageTaskCount equal to
 * the list size. StartSingleTask and StartAllTask put OnExecute calls on the shared _taskQueue.
 * OnExecute narrows wide images, trims and strips them, applies the chosen strategy, writes the
 * result and then records the new file size on the model.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight;
using ImageMagick;
using Torlavex.AppBase;
using PictureViewer.Analysis;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Helper;
using PictureViewer.Converter.Models;
using PictureViewer.Converter.Util;
using PictureViewer.Tool.Help;
using PictureViewer.Tool.Helper;

namespace PictureViewer.Converter.ViewModel
{
    public class CompressViewModel: ConvertBaseViewModel<CompressModel>
    {
        public ObservableCollection<CompressModel> CompressModels { get; set; } = new ObservableCollection<CompressModel>();
        public ObservableCollection<CompressionTypeModel> CompressionTypeModels { get; set; } = new ObservableCollection<CompressionTypeModel>();

        public override ConvertTypeEnum CurrentConvertType { get; set; } = ConvertTypeEnum.Compress;

        public CompressViewModel()
        {
            // The two strategy entries get their display text from LanguageHelper; OnExecute reads
            // only the CompressionType field.
            CompressionTypeModels.Add(new CompressionTypeModel()
            {
                CompressionType = CompressionTypeEnum.SizePriority,
                CompressionTypeDesc = LanguageHelper.GetValue("SizeFirst")
            });
            CompressionTypeModels.Add(new CompressionTypeModel()
            {
                CompressionType = CompressionTypeEnum.QualityPriority,
                CompressionTypeDesc = LanguageHelper.GetValue("QualityFirst")
            });
            // Size priority is the first entry, so it is the default strategy.
            SelectCompressionType = CompressionTypeModels.First();

            CompressModels.CollectionChanged -= CollectionChanged;
            CompressModels.CollectionChanged += CollectionChanged;
        }

        private CompressModel _selectCompressModel;
        public CompressModel SelectCompressModel
        {
            get => _selectCompressModel;
            set
            {
                _selectCompressModel = value;
                RaisePropertyChanged(nameof(SelectCompressModel));
            }
        }

        private CompressionTypeModel _selectCompressionType;
        public CompressionTypeModel SelectCompressionType
        {
            get => _selectCompressionType;
            set
            {
                _selectCompressionType = value;
                RaisePropertyChanged(nameof(SelectCompressionType));
            }
        }

        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImageTaskCount = CompressModels.Count();
        }
        /// <summary>
        /// Unlike the CAD view model, this overload adds any existing path without calling
        /// CheckFileCanAdd.
        /// </summary>
        public override void AddFile(string path)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("压缩", "添加文件");
                if (File.Exists(path))
                {
                    CompressModels.Add(new CompressModel(path));
                }
                ImageTaskCount = CompressModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("压缩", "添加文件", "异常", ex.Message);
            }
        }
        public override void AddFile()
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("压缩", "添加文件");
                // OpenFileOfd, including its filter, comes from the base class.
                if (OpenFileOfd.ShowDialog() == true)
                {
                    foreach (string fileName in OpenFileOfd.FileNames)
                    {
                        if (File.Exists(fileName))
                        {
                            CompressModels.Add(new CompressModel(fileName));
                        }
                    }
                }
                ImageTaskCount = CompressModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("压缩", "添加文件", "异常", ex.Message);
            }
        }
        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("压缩", "清空");
            CompressModels.Clear();
        }

        public override void DeleteSingleTask(CompressModel model)
        {
            // Unlike ClearCollection, this reports no analytics event; the CollectionChanged
            // handler updates the count.
            CompressModels.Remove(model);
        }
        /// <summary>
        /// Any exception, whether from loading, processing or writing, is caught and marks the
        /// model ExecuteFailed after calling Set_PvcCompleteState.
        /// </summary>
        public override void OnExecute(CompressModel model)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("压缩", "开始");
                model.TaskState = TaskState.Executing;
                model.Set_PvcValue();

                using (MagickImage image = new MagickImage(model.SourceFilePath))
                {
                    // Only images wider than 1300 pixels are scaled, keeping the aspect ratio: for
                    // 2600x1000 the ratio is 0.3846…, so the new height is (int)(1300 × 0.3846…) =
                    // 500, giving 1300x500.
                    int maxWidth = 1300;
                    int width = (int)image.Width;
                    int height = (int)image.Height;

                    int newWidth = width;
                    int newHeight = height;
                    if (width > maxWidth)
                    {
                        var aspectRatio = (double)height / width;
                        newWidth = maxWidth;
                        newHeight = (int)((maxWidth) * aspectRatio);
                    }
                    // Resize is called even when no scaling was needed; the target is then the
                    // image's own size.
                    image.Resize((uint)newWidth, (uint)newHeight);

                    // Trim removes uniform borders after the resize, so the saved width can end up
                    // below 1300.
                    image.Trim();
                    image.Strip();    //删除图像中的配置概要文件和注释,注: 这将最小化具有图像的大小。

                    // Size priority lowers the depth to 8 bits, blurs slightly, sets quality 25
                    // and reduces the image to a 256-color palette; quality priority only sets
                    // quality 100.
                    switch (SelectCompressionType.CompressionType)
                    {
                        case CompressionTypeEnum.SizePriority:
                            image.Depth = 8;
                            image.Blur(1, 1);
                            image.Quality = 25;
                            image.ColorType = ColorType.Palette;
                            image.Quantize(new QuantizeSettings() { Colors = 256 });
                            break;
                        case CompressionTypeEnum.QualityPriority:
                            image.Quality = 100;
                            break;
                    }

                    // Custom saves under SaveCustomPath with the source file name; SourceFile
                    // starts from the source path itself, and GetNewPathForDupes produces the
                    // final path. Any other folder type leaves SaveFilePath unchanged.
                    switch (CurrentSaveFolderType)
                    {
                        case SaveFolderEnum.Custom:
                            model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(System.IO.Path.Combine(SaveCustomPath, model.SourceFileName));
                            break;
                        case SaveFolderEnum.SourceFile:
                            model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(model.SourceFilePath);
                            break;
                    }
                    image.Write(model.SaveFilePath);

                    // The model is marked as succeeded before AfterCompressionSize is read below,
                    // so a failure to read the size only changes the state to failed afterwards.
                    model.Set_PvcCompleteState();
                    model.TaskState = TaskState.ExecuteSucceed;
                    AnalysisReportHelper.Report_ConvertRelatedEvents("压缩", "结束", "成功");
                }

                // This runs after the using block has disposed the image, and it reads the size of
                // the written file from disk.
                if (File.Exists(model.SaveFilePath))
                {
                    model.AfterCompressionSize = FileSizeUtils.GetFileSize(model.SaveFilePath);
                }
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("压缩", "结束", "异常", ex.Message);
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteFailed;
            }
        }

        public override void StartSingleTask(CompressModel model)
        {
            _taskQueue.Add(new TaskAction(p => OnExecute(model)));
        }

        public override void StartAllTask()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("压缩", "批量修改");
            if (AppManager.Current.Account.User.IsVip == false)
            {
                AnalysisReportHelper.Report_OpenVipPage("压缩", "批量修改");
                PictureViewer.Tool.Help.Main.OpenIntegralAction?.Invoke("VIP", "压缩批量修改");
                return;
            }
            foreach (var item in CompressModels)
            {
                // Items that already succeeded are skipped, so running this again only retries
                // items that are pending or failed.
                if (item.TaskState != TaskState.ExecuteSucceed)
                {
                    StartSingleTask(item);
                }
            }
        }
    }
}
