/*
 * Backs an image-to-text page. Pictures are listed as ToWordModel tasks, and a batch run sends
 * each picture's bytes to BaiduOCRInterfaceTool, joins the recognised text and writes it to a
 * single .doc or .txt file. StartAllTask is open only to VIP users and calls OnExecute once with
 * the first item. OnExecute then works over the whole list, using the item it receives only to
 * name and place the output file. All work runs synchronously on the calling thread, and
 * ImageTaskCount follows the list size through the collection-changed handler.
 */
using GalaSoft.MvvmLight;
using Torlavex.AppBase;
using PictureViewer.Analysis;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Helper;
using PictureViewer.Converter.Models;
using PictureViewer.Converter.Tools;
using PictureViewer.Tool.Help;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace PictureViewer.Converter.ViewModel
{
    public class ToWordViewModel: ConvertBaseViewModel<ToWordModel>
    {
        public override ConvertTypeEnum CurrentConvertType { get; set; } = ConvertTypeEnum.ToWord;

        public ObservableCollection<ToWordModel> ToWordModels { get; set; } = new ObservableCollection<ToWordModel>();

        ToWordModel _selectToWordModel;
        public ToWordModel SelectToWordModel
        {
            get { return _selectToWordModel; }
            set
            {
                _selectToWordModel = value;
                RaisePropertyChanged("SelectToWordModel");
            }
        }

        /// <summary>
        /// Decides both the output extension and which SaveFileTool writer OnExecute uses; it
        /// starts as WORD.
        /// </summary>
        ToWordEnum _selectToWordEnum = ToWordEnum.WORD;
        public ToWordEnum SelectToWordEnum
        {
            get { return _selectToWordEnum; }
            set
            {
                _selectToWordEnum = value;
                RaisePropertyChanged("SelectToWordEnum");
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public ToWordViewModel()
        {
            ToWordModels.CollectionChanged -= CollectionChanged;
            // Removing first keeps exactly one subscription of the handler to the list's change
            // event.
            ToWordModels.CollectionChanged += CollectionChanged;
        }
        #region 需要关注集合变化时需要做的处理
        /// <summary>
        /// Refreshes ImageTaskCount after any add, remove or clear of the list.
        /// </summary>
        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImageTaskCount = ToWordModels.Count();
        }
        #endregion
        #region 控制方法
        /// <summary>
        /// 选择文件
        /// </summary>
        public override void AddFile()
        {
            // Every existing file picked in the dialog is added without CheckFileCanAdd. A
            // cancelled or null dialog result adds nothing.
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转WORD", "添加文件", "", "");
                if (OpenFileOfd.ShowDialog() == true)
                {
                    foreach (var path in OpenFileOfd.FileNames)
                    {
                        if (File.Exists(path))
                        {
                            ToWordModels.Add(new ToWordModel(path));
                        }
                    }
                }

                ImageTaskCount = ToWordModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转WORD", "添加文件", "异常", ex.Message);
            }
        }
        /// <summary>
        /// 拖入添加文件
        /// </summary>
        /// <param name="path"></param>
        public override void AddFile(string path)
        {
            // Dropped paths must exist and pass CheckFileCanAdd. A rejected path returns before
            // the count refresh, with nothing added.
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转WORD", "添加文件", "", "");
                if (File.Exists(path))
                {
                    if (!CheckFileCanAdd(path))
                    {
                        return;
                    }
                    ToWordModels.Add(new ToWordModel(path));
                }

                ImageTaskCount = ToWordModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("转WORD", "添加文件", "异常", ex.Message);
            }
        }
        /// <summary>
        /// 清空全部任务
        /// </summary>
        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("转WORD", "清空", "", "");
            ToWordModels.Clear();
        }
        /// <summary>
        /// 删除单个任务
        /// </summary>
        /// <param name="model"></param>
        public override void DeleteSingleTask(ToWordModel model)
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("转WORD", "删除", "", "");
            // Remove returns false without throwing for a model not in the list.
            ToWordModels.Remove(model);
        }
        /// <summary>
        /// 实际转换方法
        /// </summary>
        /// <param name="model"></param>
        public override void OnExecute(ToWordModel model)
        {
            // Requests go out one after another, and every listed item is processed, not only
            // model.
            try
            {
                var options = new Dictionary<string, object>();
                // The only option sent with each request is paragraph set to true.
                options.Add("paragraph", true);

                AnalysisReportHelper.Report_ConvertRelatedEvents("转WORD", "开始", "", "");

                foreach (var item in ToWordModels)
                {
                    item.TaskState = TaskState.Executing;
                    item.Set_PvcValue();
                    // When recognition fails for a picture, its RecognizeContent is left unchanged,
                    // it is marked failed and the run continues.
                    if (BaiduOCRInterfaceTool.RequestToOCRInterface(item.BinaryData, options, out string wordResult, out int resultCode))
                    {
                        item.RecognizeContent = wordResult;
                    }
                    else
                    {
                        item.TaskState = TaskState.ExecuteFailed;
                    }
                }

                // For example, model scan.png with three listed items and WORD selected gives
                // scan_等3个文件.doc in the chosen folder, before GetNewPathForDupes.
                var saveType = SelectToWordEnum == ToWordEnum.WORD ? "doc" : "txt";
                // Texts are joined with CRLF in list order. string.Join writes a null entry as an
                // empty string, so an item without text leaves a blank line.
                var saveValue = string.Join("\r\n", ToWordModels.Select(v => v.RecognizeContent));
                var savePath = string.Empty;
                //获取保存文件路径
                switch (CurrentSaveFolderType)
                {
                    case SaveFolderEnum.Custom:
                        savePath = Path.Combine(SaveCustomPath, $"{model.SourceFilePathWithoutExtension}_等{ToWordModels.Count()}个文件.{saveType}");
                        savePath = FileNameCheckHelper.GetNewPathForDupes(savePath);
                        break;
                    case SaveFolderEnum.SourceFile:
                        savePath = Path.Combine(model.SourceFilePathFolder, $"{model.SourceFilePathWithoutExtension}_等{ToWordModels.Count()}个文件.{saveType}");
                        savePath = FileNameCheckHelper.GetNewPathForDupes(savePath);
                        break;
                }

                switch (SelectToWordEnum)
                {
                    case ToWordEnum.WORD:
                        SaveFileTool.SaveAsWord(savePath, saveValue);
                        break;
                    case ToWordEnum.TXT:
                        SaveFileTool.SaveAsText(savePath, saveValue);
                        break;
                }

                // Every item is given the same output path and marked succeeded, except items
                // whose recognition returned false.
                foreach (var item in ToWordModels)
                {
                    item.SaveFilePath = savePath;
                    item.Set_PvcCompleteState();
                    // Items marked failed keep ExecuteFailed; all others, set executing above,
                    // become ExecuteSucceed.
                    if (item.TaskState != TaskState.ExecuteFailed)
                    {
                        item.TaskState = TaskState.ExecuteSucceed;
                    }
                }

                AnalysisReportHelper.Report_ConvertRelatedEvents("转WORD", "结束", "成功", "");
            }
            catch (Exception ex)
            {
                // On an exception, the passed model and every picture still executing are marked
                // failed.
                AnalysisReportHelper.Report_ConvertRelatedEvents("转WORD", "结束", "异常", ex.Message);
                foreach (var item in ToWordModels.Where(v => v.TaskState == TaskState.Executing))
                {
                    item.Set_PvcCompleteState();
                    item.TaskState = TaskState.ExecuteFailed;
                }
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteFailed;
            }
        }
        /// <summary>
        /// 加入单个任务并开始执行
        /// </summary>
        public override void StartSingleTask(ToWordModel model)
        {
        }
        /// <summary>
        /// 加入全部任务并执行
        /// </summary>
        public override void StartAllTask()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("转WORD", "批量修改", "", "");
            // Non-VIP users get the VIP page, and no recognition runs.
            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage("转WORD", "批量修改");
                Main.OpenIntegralAction?.Invoke("VIP", "转WORD批量修改");
                return;
            }
            // An empty list has nothing to recognise.
            if (ToWordModels.Count() > 0)
            {
                OnExecute(ToWordModels.First());
            }
        }
        #endregion
    }
}
