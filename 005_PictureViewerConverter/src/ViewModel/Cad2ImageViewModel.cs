/*
 * Keeps a list of CAD drawings queued for conversion and converts each one, through CadHelper,
 * into the output format picked from CadSupportedFormats. Files enter Cad2ImageModels through
 * either AddFile overload, and the CollectionChanged handler keeps ImageTaskCount equal to the
 * list size. StartSingleTask and StartAllTask do not convert anything directly: they put OnExecute
 * calls on the shared _taskQueue. OnExecute moves a model through Executing to ExecuteSucceed or
 * ExecuteFailed and calls Set_PvcValue and Set_PvcCompleteState around the work. Each user action
 * is also reported through AnalysisReportHelper.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CADImport.CADImportControls;
using GalaSoft.MvvmLight;
using Microsoft.Win32;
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
    public class Cad2ImageViewModel: ConvertBaseViewModel<Cad2ImageModel>
    {
        public override ConvertTypeEnum CurrentConvertType { get; set; } = ConvertTypeEnum.Cad2Image;

        public Cad2ImageViewModel()
        {
            // These are the output formats the user can pick; the selected entry is lowercased and
            // used as the saved file's extension, so "Tiff" gives ".tiff" and "Jpeg" gives
            // ".jpeg".
            CadSupportedFormats.Add("Dxf");
            CadSupportedFormats.Add("Dwg");
            CadSupportedFormats.Add("Bmp");
            CadSupportedFormats.Add("Jpg");
            CadSupportedFormats.Add("Jpeg");
            CadSupportedFormats.Add("Tif");
            CadSupportedFormats.Add("Tiff");
            CadSupportedFormats.Add("Gif");
            CadSupportedFormats.Add("Png");
            CadSupportedFormats.Add("Emf");
            CadSupportedFormats.Add("Wmf");
            CadSupportedFormats.Add("Pdf");
            CadSupportedFormats.Add("Svg" );

            // Dxf is the first entry, so until the user changes the selection a DWG or DXF input
            // is written out as a .dxf file.
            SelectCadSupportedFormat = CadSupportedFormats.First();//默认选中第一个

            // Removing the handler before adding it guarantees one subscription, so each
            // collection change updates ImageTaskCount once.
            Cad2ImageModels.CollectionChanged -= CollectionChanged;
            Cad2ImageModels.CollectionChanged += CollectionChanged;
        }

        public ObservableCollection<Cad2ImageModel> Cad2ImageModels { get; set; } = new ObservableCollection<Cad2ImageModel>();
        public ObservableCollection<string> CadSupportedFormats { get; set; } = new ObservableCollection<string>();

        private Cad2ImageModel _selectCad2ImageModel;
        public Cad2ImageModel SelectCad2ImageModel
        {
            get => _selectCad2ImageModel;
            set
            {
                _selectCad2ImageModel = value;
                RaisePropertyChanged(nameof(SelectCad2ImageModel));
            }
        }

        private string _selectCadSupportedFormat;
        public string SelectCadSupportedFormat
        {
            get => _selectCadSupportedFormat;
            set
            {
                _selectCadSupportedFormat = value;
                RaisePropertyChanged(nameof(SelectCadSupportedFormat));
            }
        }

        /// <summary>
        /// Runs on every Add, Remove and Clear, so ImageTaskCount stays correct even in
        /// ClearCollection and DeleteSingleTask, which never set it themselves.
        /// </summary>
        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImageTaskCount = Cad2ImageModels.Count();
        }
        public override void AddFile()
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("CAD转图片", "添加文件");
                // The dialog allows several files but only .dwg and .dxf; unlike AddFile(string),
                // this path adds each chosen file without calling CheckFileCanAdd.
                var ofd = new OpenFileDialog
                {
                    Multiselect = true,
                    Filter = "CAD文件 (*.dwg;*.dxf)|*.dwg;*.dxf"
                };
                if (ofd.ShowDialog() == true)
                {
                    foreach (string fileName in ofd.FileNames)
                    {
                        if (System.IO.File.Exists(fileName))
                        {
                            Cad2ImageModels.Add(new Cad2ImageModel(fileName));
                        }
                    }
                }

                ImageTaskCount = Cad2ImageModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("CAD转图片", "添加文件", "异常", ex.Message);
            }
        }

        public override void AddFile(string path)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("CAD转图片", "添加文件");
                if (System.IO.File.Exists(path))
                {
                    // A rejected path returns before ImageTaskCount is set below, leaving the
                    // count to the CollectionChanged handler.
                    if (!CheckFileCanAdd(path))
                    {
                        return;
                    }
                    Cad2ImageModels.Add(new Cad2ImageModel(path));
                }

                ImageTaskCount = Cad2ImageModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("CAD转图片", "添加文件", "异常", ex.Message);
            }
        }

        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("CAD转图片", "清空");
            Cad2ImageModels.Clear();
        }

        public override void DeleteSingleTask(Cad2ImageModel model)
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("CAD转图片", "删除");
            Cad2ImageModels.Remove(model);
        }
        /// <summary>
        /// Sets the output path, loads the drawing into a new editor control, saves it and marks
        /// the model; an exception from any step goes to the catch, which marks the model failed
        /// instead of passing the error on.
        /// </summary>
        public override void OnExecute(Cad2ImageModel model)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("CAD转图片", "开始");
                model.TaskState = TaskState.Executing;
                model.Set_PvcValue();

                //设置SaveFilePath
                switch (CurrentSaveFolderType)
                {
                    // Example: SaveCustomPath "D:\out", SourceFilePathWithoutExtension "plan" and
                    // format "Png" combine to "D:\out\plan.png", which is then passed through
                    // GetNewPathForDupes; any other folder type leaves SaveFilePath unchanged.
                    case SaveFolderEnum.Custom:
                        model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(System.IO.Path.Combine(SaveCustomPath, model.SourceFilePathWithoutExtension + "." + SelectCadSupportedFormat.ToLower()));
                        break;
                    case SaveFolderEnum.SourceFile:

                        model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(System.IO.Path.Combine(model.SourceFilePathFolder, model.SourceFilePathWithoutExtension + "." + SelectCadSupportedFormat.ToLower()));
                        break;
                }

                // A fresh control is created per task and disposed after it, so no loaded drawing
                // carries over from one file to the next.
                using CADEditorControl cadControl = new CADEditorControl();
                cadControl.LoadFile(model.SourceFilePath);
                // SaveToFile writes to whatever SaveFilePath the switch above left on the model.
                CadHelper.SaveToFile(cadControl, model.SaveFilePath, 1);

                //转换后设置预计算的剩余数量
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteSucceed;
                AnalysisReportHelper.Report_ConvertRelatedEvents("CAD转图片", "结束", "成功");
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("CAD转图片", "结束", "异常", ex.Message);
                // Set_PvcCompleteState is called on failure too, so both outcomes leave the model
                // in the same completion state.
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteFailed;
            }
        }
        public override void StartSingleTask(Cad2ImageModel model)
        {
            // Only queues the work; OnExecute runs when _taskQueue processes the TaskAction, not
            // during this call.
            _taskQueue.Add(new TaskAction(p => OnExecute(model)));
        }
        public override void StartAllTask()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("CAD转图片", "批量修改");
            // Users who are not VIP only get the VIP page opened and nothing is queued.
            if (AppManager.Current.Account.User.IsVip == false)
            {
                AnalysisReportHelper.Report_OpenVipPage("CAD转图片", "批量修改");
                PictureViewer.Tool.Help.Main.OpenIntegralAction?.Invoke("VIP", "CAD转图片批量修改");
                return;
            }
            // Every item is queued, including items that already succeeded, so running it again
            // converts those files again into new output paths.
            foreach (var item in Cad2ImageModels)
            {
                StartSingleTask(item);
            }
        }

    }
}
