/*
 * Converts image files to another format with ImageMagick, one file per queued task. Files enter
 * FormatConversionModels from the open-file dialog or as a single path, and ImageTaskCount follows
 * the collection through CollectionChanged. StartAllTask, for VIP users only, queues each file
 * through StartSingleTask onto _taskQueue, and each queued action runs OnExecute. OnExecute reads
 * the quality, suffix, save-folder type and custom path when the task runs, not when it is queued.
 * Each step is reported to analytics, and exceptions are caught and recorded in the model's
 * TaskState instead of being thrown.
 */
using ImageMagick;
using Microsoft.Win32;
using Torlavex.AppBase;
using Torlavex.Models;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Helper;
using PictureViewer.Converter.Models;
using PictureViewer.Converter.Util;
using PictureViewer.Converter.View;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using PictureViewer.Analysis;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using PictureViewer.Converter.Interface;

namespace PictureViewer.Converter.ViewModel
{
    public class FormatConversionViewModel : ConvertBaseViewModel<FormatConversionModel>
    {
        private ImageQualityModel _selectImageQualityModel;
        private FormatConversionModel _selectFormatConversionModel;
        private ConvertSuffix _selectConvertSuffix;

        public ObservableCollection<FormatConversionModel> FormatConversionModels { get; set; } = new ObservableCollection<FormatConversionModel>();


        /// <summary>
        /// Filled with three options in the constructor. The first option, Original, starts
        /// selected.
        /// </summary>
        public ObservableCollection<ImageQualityModel> ImageQualityModels { get; set; } = new ObservableCollection<ImageQualityModel>();

        public FormatConversionViewModel()
        {
            this.ImageQualityModels.Add(new ImageQualityModel()
            {
                ImageQuality = ImageQualityEnum.Original,
                ImageQualityDesc = LanguageHelper.GetValue("OriginalQuality")
            });
            this.ImageQualityModels.Add(new ImageQualityModel()
            {
                ImageQuality = ImageQualityEnum.Medium,
                ImageQualityDesc = LanguageHelper.GetValue("MediumQuality")
            });
            this.ImageQualityModels.Add(new ImageQualityModel()
            {
                ImageQuality = ImageQualityEnum.Low,
                ImageQualityDesc = LanguageHelper.GetValue("LowQuality")
            });

            // First() is safe here because the three options were added just above.
            this.SelectImageQualityModel = ImageQualityModels.First();

            // Unsubscribing before subscribing leaves exactly one handler attached.
            FormatConversionModels.CollectionChanged -= this.CollectionChanged;
            FormatConversionModels.CollectionChanged += this.CollectionChanged;
        }

        /// <summary>
        /// Has no initializer here, unlike the Rename view model, which sets its value explicitly.
        /// </summary>
        public override ConvertTypeEnum CurrentConvertType { get; set; }

        /// <summary>
        /// Only stores the value. OnExecute reads it each time a task runs.
        /// </summary>
        public ImageQualityModel SelectImageQualityModel
        {
            get { return _selectImageQualityModel; }
            set
            {
                _selectImageQualityModel = value;
            }
        }


        public FormatConversionModel SelectFormatConversionModel
        {
            get { return _selectFormatConversionModel; }
            set
            {
                _selectFormatConversionModel = value;
                this.RaisePropertyChanged(nameof(SelectFormatConversionModel));
            }
        }

        public ConvertSuffix SelectConvertSuffix
        {
            get { return _selectConvertSuffix; }
            set
            {
                _selectConvertSuffix = value;
                this.RaisePropertyChanged(nameof(SelectConvertSuffix));
            }
        }

        /// <summary>
        /// Recomputes the count on every add, remove or clear, so ClearCollection and
        /// DeleteSingleTask need no count update of their own.
        /// </summary>
        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImageTaskCount = FormatConversionModels.Count();
        }

        /// <summary>
        /// Paths from the dialog that no longer exist are skipped without notice. The count is set
        /// again after the loop, as well as by the collection handler.
        /// </summary>
        public override void AddFile()
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"修改格式", "添加文件", "", "");
                if (OpenFileOfd.ShowDialog() == true)
                {
                    foreach (string filePath in OpenFileOfd.FileNames)
                    {
                        if (File.Exists(filePath))
                        {
                            FormatConversionModels.Add(new FormatConversionModel(filePath));
                        }
                    }
                }
                ImageTaskCount = FormatConversionModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"修改格式", "添加文件", "异常", ex.Message);
            }
        }

        /// <summary>
        /// Single-path version used by the main window for its startup file and for dropped files.
        /// A missing path adds nothing but still refreshes the count.
        /// </summary>
        public override void AddFile(string path)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"修改格式", "添加文件", "", "");
                if (File.Exists(path))
                {
                    FormatConversionModels.Add(new FormatConversionModel(path));
                }
                ImageTaskCount = FormatConversionModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"修改格式", "添加文件", "异常", ex.Message);
            }
        }

        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents($"修改格式", "清空", "", "");
            FormatConversionModels.Clear();
        }

        public override void DeleteSingleTask(FormatConversionModel model)
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents($"修改格式", "删除", "", "");
            FormatConversionModels.Remove(model);
        }

        /// <summary>
        /// Runs on the task queue for one model. Set_PvcValue is called before the work, and
        /// Set_PvcCompleteState runs on both the success and the failure path.
        /// </summary>
        public override void OnExecute(FormatConversionModel model)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"修改格式", "开始", "", "");
                model.TaskState = TaskState.Executing;
                model.Set_PvcValue();
                using (MagickImage image = new MagickImage(model.SourceFilePath))
                {
                    // Sharpening is applied to every conversion, whatever quality is chosen.
                    image.AdaptiveSharpen();
                    // Original keeps the encoder's quality; medium and low lower it.
                    switch (this.SelectImageQualityModel.ImageQuality)
                    {
                        case ImageQualityEnum.Medium:
                            image.Quality = 60;
                            break;
                        case ImageQualityEnum.Low:
                            image.Quality = 30;
                            break;
                    }
                    // The output name is the source name without its extension plus the suffix
                    // enum's name in lower case. A Png suffix for photo.jpg gives photo.png, in
                    // the source folder or the custom folder, before
                    // FileNameCheckHelper.GetNewPathForDupes is applied. ImageMagick then picks
                    // the output format from that extension.
                    switch (this.CurrentSaveFolderType)
                    {
                        case SaveFolderEnum.Custom:
                            model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(System.IO.Path.Combine(this.SaveCustomPath, $"{model.SourceFilePathWithoutExtension}.{this.SelectConvertSuffix.ToString().ToLower()}"));
                            break;
                        case SaveFolderEnum.SourceFile:
                            model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(System.IO.Path.Combine(model.SourceFilePathFolder, $"{model.SourceFilePathWithoutExtension}.{this.SelectConvertSuffix.ToString().ToLower()}"));
                            break;
                    }
                    image.Write(model.SaveFilePath);
                    model.Set_PvcCompleteState();
                    model.TaskState = TaskState.ExecuteSucceed;
                    AnalysisReportHelper.Report_ConvertRelatedEvents($"修改格式", "结束", "成功", "");
                }
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"修改格式", "结束", "异常", ex.Message);
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteFailed;
            }
        }

        /// <summary>
        /// Only queues the work. OnExecute runs later, whenever _taskQueue processes the action.
        /// </summary>
        public override void StartSingleTask(FormatConversionModel model)
        {
            _taskQueue.Add(new TaskAction(p =>
            {
                this.OnExecute(model);
            }));
        }

        /// <summary>
        /// A non-VIP user gets the VIP page and no tasks are queued. Otherwise every file in the
        /// list, whatever its current state, is queued again.
        /// </summary>
        public override void StartAllTask()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents($"修改格式", "批量修改", "", "");
            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage($"修改格式", $"批量修改");
                Main.OpenIntegralAction?.Invoke("VIP", $"修改格式批量修改");
                return;
            }

            foreach (var item in FormatConversionModels)
            {
                StartSingleTask(item);
            }
        }
    }
}
