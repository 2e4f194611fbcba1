/*
 * Renames image files to a prefix plus a running number, either by copying them into a custom
 * folder or by moving them in place. The user sets NamePrefix, StartingNumber and NumberInterval,
 * with commands that step the two numbers up or down and RestoreDefault to reset all three. The
 * numeric setters accept only text that parses as an int, the interval also rejecting zero, and
 * store the normalized form. StartAllTask requires VIP status and all three fields filled, then
 * queues a single task for the first file. That task's OnExecute numbers every file in
 * RenameModels in one pass, and ImageTaskCount follows the collection through CollectionChanged.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ImageMagick;
using Microsoft.Win32;
using Torlavex.AppBase;
using Torlavex.Models;
using PictureViewer.Converter.Enums;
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
using PictureViewer.Converter.Interface;

namespace PictureViewer.Converter.ViewModel
{
    public class RenameViewModel : ConvertBaseViewModel<RenameModel>
    {
        private RenameModel _selectRenameModel;
        private string _namePrefix;

        public ObservableCollection<RenameModel> RenameModels { get; set; } = new ObservableCollection<RenameModel>();

        public override ConvertTypeEnum CurrentConvertType { get; set; } = ConvertTypeEnum.Rename;

        /// <summary>
        /// The numbers are kept as strings for text binding, and both start at 1. The setters below
        /// keep them parseable as int.
        /// </summary>
        private string _startingNumber = "1";
        private string _numberInterval = "1";

        public RenameViewModel()
        {
            this.RestoreDefaultCommand = new RelayCommand(this.RestoreDefault);
            this.LastStartingNumberCommand = new RelayCommand(this.LastStartingNumber);
            this.NextStartingNumberCommand = new RelayCommand(this.NextStartingNumber);
            this.LastNumberIntervalCommand = new RelayCommand(this.LastNumberInterval);
            this.NextNumberIntervalCommand = new RelayCommand(this.NextNumberInterval);

            this.RenameModels.CollectionChanged -= this.CollectionChanged;
            this.RenameModels.CollectionChanged += this.CollectionChanged;
        }

        public RelayCommand RestoreDefaultCommand { get; set; }
        public RelayCommand LastStartingNumberCommand { get; set; }
        public RelayCommand NextStartingNumberCommand { get; set; }

        public RelayCommand LastNumberIntervalCommand { get; set; }
        public RelayCommand NextNumberIntervalCommand { get; set; }

        public RenameModel SelectRenameModel
        {
            get { return _selectRenameModel; }
            set
            {
                _selectRenameModel = value;
                this.RaisePropertyChanged(nameof(SelectRenameModel));
            }
        }

        public string NamePrefix
        {
            get { return _namePrefix; }
            set
            {
                _namePrefix = value;
                this.RaisePropertyChanged(nameof(NamePrefix));
            }
        }

        /// <summary>
        /// Empty or non-numeric input is dropped without a change notification, so the stored value
        /// stays as it was. Input "007" is stored as "7".
        /// </summary>
        public string StartingNumber
        {
            get { return _startingNumber; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                if (int.TryParse(value, out int n))
                {
                    _startingNumber = n.ToString();
                    this.RaisePropertyChanged(nameof(StartingNumber));
                }
            }
        }

        public string NumberInterval
        {
            get { return _numberInterval; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // A zero step would give every file the same name.
                if (int.TryParse(value, out int n) && n != 0)
                {
                    _numberInterval = n.ToString();
                    this.RaisePropertyChanged(nameof(NumberInterval));
                }
            }
        }

        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImageTaskCount = RenameModels.Count();
        }

        /// <summary>
        /// Goes through the NumberInterval setter, so its zero check still applies. From -1 the
        /// step up gives 0, which is rejected, and the value stays -1.
        /// </summary>
        private void NextNumberInterval()
        {
            if (string.IsNullOrEmpty(this.NumberInterval))
            {
                return;
            }

            if (int.TryParse(this.NumberInterval, out int v))
            {
                v++;
                this.NumberInterval = v.ToString();
            }
        }

        /// <summary>
        /// Stops at 1, so this command never moves the interval to zero or below. A negative value
        /// typed into the field is still kept.
        /// </summary>
        private void LastNumberInterval()
        {
            if (string.IsNullOrEmpty(this.NumberInterval))
            {
                return;
            }

            if (int.TryParse(this.NumberInterval, out int v))
            {
                if (v <= 1)
                {
                    return;
                }
                v--;
                this.NumberInterval = v.ToString();
            }
        }

        /// <summary>
        /// Uses the StartingNumber setter, which parses and stores the incremented value.
        /// </summary>
        private void NextStartingNumber()
        {
            if (string.IsNullOrEmpty(this.StartingNumber))
            {
                return;
            }

            if (int.TryParse(this.StartingNumber, out int v))
            {
                v++;
                this.StartingNumber = v.ToString();
            }
        }

        /// <summary>
        /// Like LastNumberInterval, this will not step below 1, though lower values can be typed
        /// directly.
        /// </summary>
        private void LastStartingNumber()
        {
            if (string.IsNullOrEmpty(this.StartingNumber))
            {
                return;
            }

            if (int.TryParse(this.StartingNumber, out int v))
            {
                if (v <= 1)
                {
                    return;
                }
                v--;
                this.StartingNumber = v.ToString();
            }
        }

        /// <summary>
        /// Uses the setters, so change notifications reach the view. After a reset the prefix is
        /// empty, and StartAllTask refuses to run until one is entered.
        /// </summary>
        private void RestoreDefault()
        {
            this.StartingNumber = "1";
            this.NumberInterval = "1";
            this.NamePrefix = "";
        }

        /// <summary>
        /// An existing path that CheckFileCanAdd rejects returns early, before the count update. A
        /// missing path adds nothing but still refreshes the count.
        /// </summary>
        public override void AddFile(string path)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"重命名", "添加文件", "", "");
                if (File.Exists(path))
                {
                    if (!this.CheckFileCanAdd(path))
                    {
                        return;
                    }
                    RenameModels.Add(new RenameModel(path));
                }
                ImageTaskCount = RenameModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"重命名", "添加文件", "异常", ex.Message);
            }
        }

        /// <summary>
        /// Adds every existing file picked in the dialog, without the CheckFileCanAdd call that
        /// AddFile(path) makes.
        /// </summary>
        public override void AddFile()
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"重命名", "添加文件", "", "");
                if (OpenFileOfd.ShowDialog() == true)
                {
                    foreach (string filePath in OpenFileOfd.FileNames)
                    {
                        if (File.Exists(filePath))
                        {
                            RenameModels.Add(new RenameModel(filePath));
                        }
                    }
                }
                ImageTaskCount = RenameModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"重命名", "添加文件", "异常", ex.Message);
            }
        }

        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents($"重命名", "清空", "", "");
            RenameModels.Clear();
        }

        /// <summary>
        /// Unlike the other list operations here, this sends no analytics event. The collection
        /// handler updates the count.
        /// </summary>
        public override void DeleteSingleTask(RenameModel model)
        {
            RenameModels.Remove(model);
        }

        /// <summary>
        /// Renames every item in RenameModels in list order, whatever model is passed. The model is
        /// marked failed only when the run fails before reaching any item.
        /// </summary>
        public override void OnExecute(RenameModel model)
        {
            // Tracks the item being processed so the catch block marks the right one. It starts as
            // the passed model, which is therefore the one marked failed if parsing throws before
            // the loop.
            RenameModel current = model;
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"重命名", "开始", "", "");
                // With start 5 and step 2, the files become prefix5, prefix7, prefix9 and so on.
                int step = int.Parse(this.NumberInterval);
                // The setters only store text that int.TryParse accepts, so these Parse calls
                // succeed unless the fields are changed by other means.
                int start = int.Parse(this.StartingNumber);
                // Grows by the step after each file, so the n-th file, counting from zero, gets
                // start + n × step.
                int offset = 0;
                // Each failure ends the whole loop and marks the failing item failed. Files already
                // handled stay copied or moved and marked succeeded, and the rest keep their earlier
                // state.
                foreach (var item in RenameModels)
                {
                    current = item;
                    item.TaskState = TaskState.Executing;
                    item.Set_PvcValue();

                    string saveFilePath = string.Empty;

                    // Custom copies the file and leaves the source untouched. SourceFile moves it
                    // and updates SourceFilePath, so later runs start from the new name. With
                    // prefix "img", start 1 and a .jpg source, the first file becomes img1.jpg.
                    switch (this.CurrentSaveFolderType)
                    {
                        case SaveFolderEnum.Custom:
                            saveFilePath = System.IO.Path.Combine(this.SaveCustomPath, $"{this.NamePrefix}{start + offset}{item.SourceFileExtension}");
                            // File.Copy without overwrite and File.Move both throw when the target
                            // already exists, which ends the loop through the catch below.
                            File.Copy(item.SourceFilePath, saveFilePath);
                            item.SaveFilePath = saveFilePath;
                            break;
                        case SaveFolderEnum.SourceFile:
                            saveFilePath = System.IO.Path.Combine(item.SourceFilePathFolder, $"{this.NamePrefix}{start + offset}{item.SourceFileExtension}");
                            File.Move(item.SourceFilePath, saveFilePath);
                            item.SourceFilePath = saveFilePath;
                            item.SaveFilePath = saveFilePath;
                            break;
                    }
                    offset = offset + step;
                    item.Set_PvcCompleteState();
                    item.TaskState = TaskState.ExecuteSucceed;
                }
                AnalysisReportHelper.Report_ConvertRelatedEvents($"重命名", "结束", "成功", "");
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents($"重命名", "结束", "异常", ex.Message);
                current.Set_PvcCompleteState();
                current.TaskState = TaskState.ExecuteFailed;
            }
        }

        /// <summary>
        /// Queues OnExecute for this model. For renaming, that single run processes the whole list.
        /// </summary>
        public override void StartSingleTask(RenameModel model)
        {
            _taskQueue.Add(new TaskAction(p =>
            {
                this.OnExecute(model);
            }));
        }

        /// <summary>
        /// Checks VIP status first, then, only when the list has files, that prefix, interval and
        /// start number are all filled. An empty field shows the RenameTip toast and queues
        /// nothing.
        /// </summary>
        public override void StartAllTask()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents($"重命名", "批量修改", "", "");
            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage($"重命名", $"批量修改");
                Main.OpenIntegralAction?.Invoke("VIP", $"重命名批量修改");
                return;
            }

            if (RenameModels.Count() > 0)
            {
                if (string.IsNullOrEmpty(this.NamePrefix) || string.IsNullOrEmpty(this.NumberInterval) || string.IsNullOrEmpty(this.StartingNumber))
                {
                    Main.OpenToastAction?.Invoke(LanguageHelper.GetValue("RenameTip"), 2);
                    return;
                }
                // Only the first file is queued, because its OnExecute renames every file in list
                // order.
                StartSingleTask(RenameModels.First());
            }
        }
    }
}
