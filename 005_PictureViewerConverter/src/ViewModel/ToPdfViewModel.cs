/*
 * Backs an image-to-PDF conversion page. It keeps the list of queued pictures, the option lists
 * for page direction, size and margins, and the chosen conversion mode. Files enter through a
 * dialog or a drop, and each becomes a ToPdfModel whose TaskState and progress calls track its
 * run. Before any conversion, StartSingleTask or StartAllTask copies the current selections into
 * ToPdfSettings, which OnExecute and MergeImageIntoOne pass to Image2PDFHepler. In one-to-one mode
 * each picture is queued separately through _taskQueue; in merge mode all pictures go into one PDF
 * on the calling thread.
 */
using GalaSoft.MvvmLight;
using Torlavex.AppBase;
using PictureViewer.Analysis;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Helper;
using PictureViewer.Converter.Models;
using PictureViewer.Converter.Util;
using PictureViewer.Tool.Help;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PictureViewer.Converter.ViewModel
{
    /// <summary>
    /// Supplies the PDF task list and options to the shared conversion flow of
    /// ConvertBaseViewModel, overriding its add, clear, delete, execute and start hooks.
    /// </summary>
    public class ToPdfViewModel: ConvertBaseViewModel<ToPdfModel>
    {
        public override ConvertTypeEnum CurrentConvertType { get; set; } = ConvertTypeEnum.ToPdf;

        /// <summary>
        /// Every add, remove or clear on this list raises CollectionChanged, which keeps
        /// ImageTaskCount equal to its size.
        /// </summary>
        public ObservableCollection<ToPdfModel> ToPdfModels { get; set; } = new ObservableCollection<ToPdfModel>();

        ToPdfModel _selectToPdfModel;
        public ToPdfModel SelectToPdfModel
        {
            get { return _selectToPdfModel; }
            set
            {
                _selectToPdfModel = value;
                RaisePropertyChanged("SelectToPdfModel");
            }
        }

        /// <summary>
        /// 纸张方向集合
        /// </summary>
        public ObservableCollection<PDFDirectionEnumModel> PDFDirectionEnumModels { get; set; } = new ObservableCollection<PDFDirectionEnumModel>();

        /// <summary>
        /// 转换方式集合
        /// </summary>
        public ObservableCollection<ConversionTypeModel> ConversionTypeModels { get; set; } = new ObservableCollection<ConversionTypeModel>();

        /// <summary>
        /// 纸张大小集合
        /// </summary>
        public ObservableCollection<PDFSizeEnumModel> PDFSizeEnumModels { get; set; } = new ObservableCollection<PDFSizeEnumModel>();

        /// <summary>
        /// 页边距集合
        /// </summary>
        public ObservableCollection<PDFMarginsEnumModel> PDFMarginsEnumModels { get; set; } = new ObservableCollection<PDFMarginsEnumModel>();

        /// <summary>
        /// Fills each option list in display order and selects its first entry. The defaults are
        /// therefore one PDF per image, portrait, original image size and no margins. Descriptions
        /// come from LanguageHelper, except A4 and A3, which are fixed text.
        /// </summary>
        public ToPdfViewModel()
        {
            ConversionTypeModels.Add(new ConversionTypeModel() { ConversionDesc = LanguageHelper.GetValue("GenerateMultiplePDF"), ConversionMode = ConversionModeEnum.OneToOne });
            ConversionTypeModels.Add(new ConversionTypeModel() { ConversionDesc = LanguageHelper.GetValue("CombinedPDF"), ConversionMode = ConversionModeEnum.MergeIntoOne });
            SelectConversionType = ConversionTypeModels.First();

            PDFDirectionEnumModels.Add(new PDFDirectionEnumModel() { PDFDirection = PDFDirectionEnum.Portrait, PDFDirectionEnumDesc = LanguageHelper.GetValue("Lang_Vertical")});
            PDFDirectionEnumModels.Add(new PDFDirectionEnumModel() { PDFDirection = PDFDirectionEnum.Transverse, PDFDirectionEnumDesc = LanguageHelper.GetValue("Lang_Horizontal") });
            SelectPDFDirectionEnumModel = PDFDirectionEnumModels.First();

            PDFSizeEnumModels.Add(new PDFSizeEnumModel() { PDFSize = PDFSizeEnum.OriginalSize, PDFSizeDesc = LanguageHelper.GetValue("OriginalImageSize") });
            PDFSizeEnumModels.Add(new PDFSizeEnumModel() { PDFSize = PDFSizeEnum.A4, PDFSizeDesc = "A4" });
            PDFSizeEnumModels.Add(new PDFSizeEnumModel() { PDFSize = PDFSizeEnum.A3, PDFSizeDesc = "A3" });
            SelectPDFSizeEnumModel = PDFSizeEnumModels.First();

            PDFMarginsEnumModels.Add(new PDFMarginsEnumModel() { PDFMargins = PDFMarginsEnum.NoMargins, PDFMarginsDesc = LanguageHelper.GetValue("NoneMargin") });
            PDFMarginsEnumModels.Add(new PDFMarginsEnumModel() { PDFMargins = PDFMarginsEnum.WideMargin, PDFMarginsDesc = LanguageHelper.GetValue("WideMargin") });
            PDFMarginsEnumModels.Add(new PDFMarginsEnumModel() { PDFMargins = PDFMarginsEnum.NarrowMargin, PDFMarginsDesc = LanguageHelper.GetValue("NarrowMargin") });
            SelectPDFMarginsEnumModel = PDFMarginsEnumModels.First();

            // Removing before adding keeps exactly one subscription of the handler to the list's
            // change event.
            ToPdfModels.CollectionChanged -= CollectionChanged;
            ToPdfModels.CollectionChanged += CollectionChanged;
        }

        /// <summary>
        /// 选中的转换方式
        /// </summary>
        ConversionTypeModel _selectConversionType;
        public ConversionTypeModel SelectConversionType
        {
            get { return _selectConversionType; }
            set
            {
                _selectConversionType = value;
                RaisePropertyChanged("SelectConversionType");
            }
        }

        /// <summary>
        /// 选中的PDF纸张方向
        /// </summary>
        PDFDirectionEnumModel _selectPDFDirectionEnumModel;
        public PDFDirectionEnumModel SelectPDFDirectionEnumModel
        {
            get { return _selectPDFDirectionEnumModel; }
            set
            {
                _selectPDFDirectionEnumModel = value;
                RaisePropertyChanged("SelectPDFDirectionEnumModel");
            }
        }

        /// <summary>
        /// 选中的PDF纸张大小
        /// </summary>
        PDFSizeEnumModel _selectPDFSizeEnumModel;
        public PDFSizeEnumModel SelectPDFSizeEnumModel
        {
            get { return _selectPDFSizeEnumModel; }
            set
            {
                _selectPDFSizeEnumModel = value;
                RaisePropertyChanged("SelectPDFSizeEnumModel");
            }
        }

        /// <summary>
        /// 选中的页边距大小
        /// </summary>
        PDFMarginsEnumModel _selectPDFMarginsEnumModel;
        public PDFMarginsEnumModel SelectPDFMarginsEnumModel
        {
            get { return _selectPDFMarginsEnumModel; }
            set
            {
                _selectPDFMarginsEnumModel = value;
                RaisePropertyChanged("SelectPDFMarginsEnumModel");
            }
        }

        /// <summary>
        /// 设置
        /// </summary>
        ToPdfSettingsModel _toPdfSettings;
        /// <summary>
        /// Raises no change notification, because it is a run-time snapshot built from the four
        /// selections rather than a bound value. Queued tasks read this field when they execute, so
        /// each uses whichever snapshot was assigned last.
        /// </summary>
        public ToPdfSettingsModel ToPdfSettings
        {
            get { return _toPdfSettings; }
            set
            {
                _toPdfSettings = value;
            }
        }
        #region 需要关注集合变化时需要做的处理
        /// <summary>
        /// Runs on every list change, including Clear and single removals that never pass through
        /// AddFile, so the count cannot drift from the list.
        /// </summary>
        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImageTaskCount = ToPdfModels.Count();
        }
        #endregion

        #region 控制方法
        /// <summary>
        /// 添加拖入的文件
        /// </summary>
        /// <param name="path"></param>
        public override void AddFile(string path)
        {
            // Drop path: a path with no existing file adds nothing, and CheckFileCanAdd can still
            // veto an existing one. Exceptions are reported as an event and not rethrown.
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "添加文件", "", "");
                if (File.Exists(path))
                {
                    // A rejected file returns before the count refresh, which loses nothing
                    // because no item was added.
                    if (!CheckFileCanAdd(path))
                    {
                        return;
                    }
                    ToPdfModels.Add(new ToPdfModel(path));
                }

                ImageTaskCount = ToPdfModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "添加文件", "异常", ex.Message);
            }
        }
        /// <summary>
        /// 选择文件
        /// </summary>
        public override void AddFile()
        {
            // Dialog path: every selected name that still exists becomes a task. Unlike dropped
            // files, these are not passed through CheckFileCanAdd.
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "添加文件", "", "");

                // ShowDialog returns a nullable bool, so comparing with true treats both cancel
                // (false) and null as no selection.
                if (OpenFileOfd.ShowDialog() == true)
                {
                    foreach (var path in OpenFileOfd.FileNames)
                    {
                        if (File.Exists(path))
                        {
                            ToPdfModels.Add(new ToPdfModel(path));
                        }
                    }
                }

                ImageTaskCount = ToPdfModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "添加文件", "异常", ex.Message);
            }
        }
        /// <summary>
        /// 清空全部任务
        /// </summary>
        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "清空", "", "");
            // Clear raises a reset event, and the handler then sets ImageTaskCount to zero.
            ToPdfModels.Clear();
        }
        /// <summary>
        /// 删除单个任务
        /// </summary>
        /// <param name="model"></param>
        public override void DeleteSingleTask(ToPdfModel model)
        {
            // Remove returns false without throwing when the model is not in the list.
            ToPdfModels.Remove(model);
        }
        /// <summary>
        /// 实际转换方法
        /// </summary>
        /// <param name="model"></param>
        public override void OnExecute(ToPdfModel model)
        {
            // Converts one picture synchronously. It marks the picture executing, builds its
            // output path, runs the conversion and sets ExecuteSucceed or ExecuteFailed from the
            // first tuple item. An exception also ends in ExecuteFailed, and Set_PvcCompleteState
            // is called on every exit path.
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "单个转换-开始", "", "");
                model.TaskState = TaskState.Executing;
                model.Set_PvcValue();
                //获取保存文件路径
                switch (CurrentSaveFolderType)
                {
                    // The output keeps the source name with a .pdf extension, and the candidate
                    // passes through GetNewPathForDupes. For example, photo.jpg gives
                    // SaveCustomPath/photo.pdf as the candidate. For any save-folder type other
                    // than these two, SaveFilePath keeps its earlier value.
                    case SaveFolderEnum.Custom:
                        model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(SaveCustomPath, model.SourceFilePathWithoutExtension + ".pdf"));
                        break;
                    case SaveFolderEnum.SourceFile:
                        model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(model.SourceFilePathFolder, model.SourceFilePathWithoutExtension + ".pdf"));
                        break;
                }
                //执行转换
                 var result = Task.Run(() =>
                {
                    // The conversion runs on a pool thread, but GetResult blocks the caller until
                    // it finishes. The steps below therefore always see the final result.
                    // ToPdfSettings is the snapshot that StartSingleTask or StartAllTask built.
                    return Image2PDFHepler.Image2PDFConvert(model.SourceFilePath, model.SaveFilePath, ToPdfSettings);
                }).GetAwaiter().GetResult();

                // Both branches close the progress state first; only the final TaskState differs.
                if (result.Item1)
                {
                    model.Set_PvcCompleteState();
                    model.TaskState = TaskState.ExecuteSucceed;
                }
                else
                {
                    model.Set_PvcCompleteState();
                    model.TaskState = TaskState.ExecuteFailed;
                }

                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "单个转换-结束", "成功", "");
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "单个转换-结束", "异常", ex.Message);
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteFailed;
            }
        }
        /// <summary>
        /// 加入单个任务并开始执行
        /// </summary>
        public override void StartSingleTask(ToPdfModel model)
        {
            // Captures size, direction and margins at queuing time. OnExecute reads ToPdfSettings
            // only when the queued action actually runs.
            ToPdfSettings = new ToPdfSettingsModel() { PDFSize = SelectPDFSizeEnumModel.PDFSize, PDFDirection = SelectPDFDirectionEnumModel.PDFDirection, PDFMargins = SelectPDFMarginsEnumModel.PDFMargins };
            // The lambda ignores its parameter and closes over model, so each queued entry
            // converts its own picture.
            _taskQueue.Add(new TaskAction(p =>
            {
                OnExecute(model);
            }), 0);
        }
        /// <summary>
        /// 加入全部任务并执行
        /// </summary>
        public override void StartAllTask()
        {
            // Batch start: non-VIP users are sent to the VIP page and nothing runs. Otherwise the
            // selections are snapshotted, and the chosen mode picks between queuing one task per
            // picture and merging them all at once.
            AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "批量修改", "", "");
            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage("转PDF", "批量修改");
                Main.OpenIntegralAction?.Invoke("VIP", "转PDF批量修改");
                return;
            }

            // In one-to-one mode, StartSingleTask rebuilds this snapshot for every item with the
            // same values, since no selection changes in between.
            ToPdfSettings = new ToPdfSettingsModel() { PDFSize = SelectPDFSizeEnumModel.PDFSize, PDFDirection = SelectPDFDirectionEnumModel.PDFDirection, PDFMargins = SelectPDFMarginsEnumModel.PDFMargins };

            if (SelectConversionType.ConversionMode == ConversionModeEnum.OneToOne)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "批量修改-单个修改", "", "");
                // This loop only adds entries to _taskQueue; OnExecute runs when the queue invokes
                // them.
                foreach (var item in ToPdfModels)
                {
                    StartSingleTask(item);
                }
            }
            else
            {
                // Merge mode bypasses the queue and blocks the caller until the combined PDF
                // result is back.
                MergeImageIntoOne();
            }
        }

        /// <summary>
        /// 合并为一个PDF文件
        /// </summary>
        public void MergeImageIntoOne()
        {
            // Writes every listed picture into one PDF, and all items share its path and outcome.
            // With an empty list, ToPdfModels[0] throws ArgumentOutOfRangeException; the catch
            // reports it and has no items to mark.
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "合并为一个-开始", "", "");
                var pathList = new List<string>();
                var savePath = string.Empty;
                var firstItem = ToPdfModels[0];
                switch (CurrentSaveFolderType)
                {
                    case SaveFolderEnum.Custom:
                        // The name is the first picture's name plus the item count. For example,
                        // three pictures starting with cat.png give cat_3个文件合并.pdf before
                        // GetNewPathForDupes.
                        savePath = Path.Combine(SaveCustomPath, firstItem.SourceFilePathWithoutExtension + $"_{ToPdfModels.Count()}个文件合并" + ".pdf");
                        savePath = FileNameCheckHelper.GetNewPathForDupes(savePath);
                        break;
                    case SaveFolderEnum.SourceFile:
                        savePath = Path.Combine(firstItem.SourceFilePathFolder, firstItem.SourceFilePathWithoutExtension + $"_{ToPdfModels.Count()}个文件合并" + ".pdf");
                        savePath = FileNameCheckHelper.GetNewPathForDupes(savePath);
                        break;
                }

                // Items are marked executing and their sources collected before the conversion
                // starts, so pathList follows list order.
                foreach (var item in ToPdfModels)
                {
                    item.SaveFilePath = savePath;
                    item.TaskState = TaskState.Executing;
                    item.Set_PvcValue();
                    pathList.Add(item.SourceFilePath);
                }

                var result = Task.Run(() =>
                {
                    return Image2PDFHepler.AllImgaeToPDFAsync(pathList, savePath, ToPdfSettings);
                }).GetAwaiter().GetResult();

                // One result decides the state of every item; merge mode has no per-picture
                // outcome.
                if (result.Item1)
                {
                    foreach (var item in ToPdfModels)
                    {
                        item.Set_PvcCompleteState();
                        item.TaskState = TaskState.ExecuteSucceed;
                    }
                }
                else
                {
                    foreach (var item in ToPdfModels)
                    {
                        item.Set_PvcCompleteState();
                        item.TaskState = TaskState.ExecuteFailed;
                    }
                }

                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "合并为一个-结束", "成功", "");
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转PDF", "合并为一个-结束", "异常", ex.Message);
                // An exception marks every item failed, including any not yet set executing.
                foreach (var item in ToPdfModels)
                {
                    item.Set_PvcCompleteState();
                    item.TaskState = TaskState.ExecuteFailed;
                }
            }
        }
        #endregion
    }
}
