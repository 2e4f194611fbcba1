/*
 * Holds the pictures queued for conversion to a CAD drawing, along with the chosen output format.
 * It converts each picture through an editor control and CadHelper. CadSupportedFormats offers two
 * format names with the first selected by default, and the lowercased choice becomes the output
 * file's extension. Adding, clearing and deleting edit ToCadModels, whose change handler keeps
 * ImageTaskCount current. Starting tasks queues OnExecute calls, and the batch start is limited to
 * VIP accounts.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CADImport.CADImportControls;
using GalaSoft.MvvmLight.Command;
using HandyControl.Controls;
using Torlavex.AppBase;
using PictureViewer.Analysis;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Helper;
using PictureViewer.Converter.Models;
using PictureViewer.Tool.Help;

namespace PictureViewer.Converter.ViewModel
{
    public class ToCadViewModel : ConvertBaseViewModel<ToCadModel>
    {
        private ToCadModel _selectToCadModel;
        /// <summary>
        /// Format name as listed in CadSupportedFormats. It is lowercased only when the save path
        /// is built.
        /// </summary>
        private string _selectCadSupportedFormat;

        public override ConvertTypeEnum CurrentConvertType { get; set; } = ConvertTypeEnum.ToCad;


        /// <summary>
        /// 图片转CAD集合
        /// </summary>
        public ObservableCollection<ToCadModel> ToCadModels { get; set; }
            = new ObservableCollection<ToCadModel>();

        /// <summary>
        /// CAD支持的类型（Dxf，Dwg）
        /// </summary>
        public ObservableCollection<string> CadSupportedFormats { get; set; }
            = new ObservableCollection<string>();

        public ToCadViewModel()
        {
            CadSupportedFormats.Add("Dxf");
            CadSupportedFormats.Add("Dwg");
            // First() makes Dxf the selected format until the user picks another.
            SelectCadSupportedFormat = CadSupportedFormats.First();

            ToCadModels.CollectionChanged -= CollectionChanged;
            // Detaching before attaching leaves the counter handler subscribed exactly once.
            ToCadModels.CollectionChanged += CollectionChanged;
        }

       


        public ToCadModel SelectToCadModel
        {
            get { return _selectToCadModel; }
            set
            {
                _selectToCadModel = value;
                RaisePropertyChanged(nameof(SelectToCadModel));
            }
        }

        public string SelectCadSupportedFormat
        {
            get { return _selectCadSupportedFormat; }
            set
            {
                _selectCadSupportedFormat = value;
                RaisePropertyChanged(nameof(SelectCadSupportedFormat));
            }
        }

        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImageTaskCount = ToCadModels.Count();
        }

      
        #region 操作

        /// <summary>
        /// Every selected file that still exists becomes a model, and a cancelled dialog adds
        /// nothing. This overload does not call CheckFileCanAdd.
        /// </summary>
        public override void AddFile()
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("图片转CAD","添加文件","","");
                if (OpenFileOfd.ShowDialog() == true)
                {
                    foreach (string file in OpenFileOfd.FileNames)
                    {
                        if (System.IO.File.Exists(file))
                        {
                            ToCadModels.Add(new ToCadModel(file));
                        }
                    }
                }

                ImageTaskCount = ToCadModels.Count();
            }
            catch (Exception e)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("图片转CAD","添加文件","异常",e.Message);
                
            }
        }

        /// <summary>
        /// A path that does not exist adds nothing but still refreshes the counter. CheckFileCanAdd
        /// can reject the file before any model is created.
        /// </summary>
        public override void AddFile(string path)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("图片转CAD","添加文件","","");
                if (System.IO.File.Exists(path))
                {
                    if (!CheckFileCanAdd(path))
                    {
                        return;
                    }
                    ToCadModels.Add(new ToCadModel(path));
                }

                ImageTaskCount = ToCadModels.Count();
            }
            catch (Exception e)
            {
                // Exceptions while adding are reported and swallowed, so the caller sees no error.
                AnalysisReportHelper.Report_ConvertRelatedEvents("图片转CAD","添加文件","异常",e.Message);
                
            }
        }

        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("图片转CAD","清空","","");
            ToCadModels.Clear();
        }

        /// <summary>
        /// Reports the deletion first. The removal then fires the change handler, which updates the
        /// counter.
        /// </summary>
        public override void DeleteSingleTask(ToCadModel model)
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("图片转CAD","删除","","");
            ToCadModels.Remove(model);
        }

        /// <summary>
        /// The save path is computed before the picture is loaded. A failed load therefore still
        /// leaves SaveFilePath set on a model marked failed.
        /// </summary>
        public override void OnExecute(ToCadModel model)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("图片转CAD","开始","","");
                model.TaskState = TaskState.Executing;
                model.Set_PvcValue();

                switch (CurrentSaveFolderType)
                {
                    case SaveFolderEnum.Custom:
                        // Custom combines SaveCustomPath with the model's extension-less path, and
                        // SourceFile combines SourceFilePathFolder with it. Either way the
                        // selected format is appended as the extension, so Dwg gives a name ending
                        // in ".dwg". The result is passed through GetNewPathForDupes.
                        model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(System.IO.Path.Combine(
                            SaveCustomPath, model.SourceFilePathWithoutExtension + "." +
                                            SelectCadSupportedFormat
                                                .ToLower()));
                        break;
                    case SaveFolderEnum.SourceFile:
                    {
                        model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(
                            System.IO.Path.Combine(model.SourceFilePathFolder,
                                model.SourceFilePathWithoutExtension + "." +
                                SelectCadSupportedFormat.ToLower()));
                        break;
                    }
                }

                // The picture is loaded through an editor control, saved from it and disposed.
                using CADEditorControl drawing = new CADEditorControl();
                drawing.LoadFile(model.SourceFilePath);

                // CadHelper writes the loaded drawing to SaveFilePath. The using declaration
                // disposes the control when the try block ends, after the state updates below.
                CadHelper.SaveToFile(drawing, model.SaveFilePath, 1);

                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteSucceed;
                AnalysisReportHelper.Report_ConvertRelatedEvents("图片转CAD","结束","成功","");
            }
            catch (Exception e)
            {
                // Any failure in loading or saving is reported, and the model is marked finished
                // and failed. The exception is not rethrown.
                AnalysisReportHelper.Report_ConvertRelatedEvents("图片转CAD","结束","异常",e.Message);
                
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteFailed;
            }
        }

        /// <summary>
        /// Queues a closure over this model, and OnExecute runs when the queue reaches it. The
        /// closure's parameter p is unused.
        /// </summary>
        public override void StartSingleTask(ToCadModel model)
        {
            _taskQueue.Add(p =>
            {
                OnExecute(model);
                return;
            }, 0);
        }

        /// <summary>
        /// Batch start requires the account's IsVip flag. Otherwise the method reports the event,
        /// invokes OpenIntegralAction if one is set, and queues nothing. With it, the models are
        /// queued in list order.
        /// </summary>
        public override void StartAllTask()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("图片转CAD","批量修改","","");
            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage("图片转CAD","批量修改");
                Main.OpenIntegralAction?.Invoke("VIP", "图片转CAD批量修改");
                return;
            }
            foreach (var model in ToCadModels)
            {
                StartSingleTask(model);
            }
        }

        #endregion
    }
}
