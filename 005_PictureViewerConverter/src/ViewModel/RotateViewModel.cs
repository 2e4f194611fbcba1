/*
 * Holds the pictures queued for rotating and flipping, lets the buttons change every queued
 * picture at once, and writes each transformed picture with ImageMagick. Each RotateModel carries
 * its own Angle and the signs of its ScaleX and ScaleY. The commands edit those values on all
 * models, and OnExecute turns them into a rotation followed by mirror operations. Adding, clearing
 * and deleting edit RotateModels, whose change handler keeps ImageTaskCount current, and starting
 * tasks queues OnExecute calls.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using HandyControl.Controls;
using ImageMagick;
using Torlavex.AppBase;
using PictureViewer.Analysis;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Helper;
using PictureViewer.Converter.Models;
using PictureViewer.Tool.Help;

namespace PictureViewer.Converter.ViewModel
{
    public class RotateViewModel : ConvertBaseViewModel<RotateModel>
    {
        private RotateModel _selectRotateModel;

        public override ConvertTypeEnum CurrentConvertType { get; set; } = ConvertTypeEnum.Rotate;

        public ObservableCollection<RotateModel> RotateModels { get; set; }
            = new ObservableCollection<RotateModel>();

        public RotateViewModel()
        {
            AnticlockwiseCommand = new RelayCommand(Anticlockwise);
            ClockwiseCommand = new RelayCommand(Clockwise);
            FlipHorizontalCommand = new RelayCommand(FlipHorizontal);
            FlipVerticalCommand = new RelayCommand(FlipVertical);
            RestoreDefaultCommand = new RelayCommand(RestoreDefault);
            // The generic command lets the view pass the row to remove, and RemoveItem ignores a
            // null parameter.
            RemoveItemCommand = new RelayCommand<RotateModel>(RemoveItem);
            RotateModels.CollectionChanged -= CollectionChanged;
            // Detaching before attaching leaves the counter handler subscribed exactly once.
            RotateModels.CollectionChanged += CollectionChanged;
        }

        public RelayCommand AnticlockwiseCommand { get; set; }

        public RelayCommand ClockwiseCommand { get; set; }

        public RelayCommand FlipHorizontalCommand { get; set; }

        public RelayCommand FlipVerticalCommand { get; set; }

        public RelayCommand RestoreDefaultCommand { get; set; }
        public ICommand RemoveItemCommand { get; set; }


        public RotateModel SelectRotateModel
        {
            get { return _selectRotateModel; }
            set
            {
                _selectRotateModel = value;
                RaisePropertyChanged(nameof(SelectRotateModel));
            }
        }

        private void RemoveItem(RotateModel model)
        {
            if (model != null)
            {
                RotateModels.Remove(model);
            }
        }

        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImageTaskCount = RotateModels.Count();
        }

        /// <summary>
        /// Resets every model, not only the selected one, to no rotation and no mirroring.
        /// </summary>
        private void RestoreDefault()
        {
            foreach (var model in RotateModels)
            {
                model.ScaleY = 1;
                model.ScaleX = 1;
                model.Angle = 0;
            }
        }

        /// <summary>
        /// Negating the sign toggles it between 1 and -1, so two clicks undo each other. OnExecute
        /// mirrors only when the value is exactly -1.
        /// </summary>
        private void FlipVertical()
        {
            foreach (var model in RotateModels)
            {
                model.ScaleY = model.ScaleY * -1;
            }
        }

        private void FlipHorizontal()
        {
            foreach (var model in RotateModels)
            {
                model.ScaleX = model.ScaleX * -1;
            }
        }

        /// <summary>
        /// Angle accumulates without wrapping: three clockwise clicks give 270, and one
        /// anticlockwise click from 0 gives -90. ImageMagick rotates by the raw value, so -90 and
        /// 270 give the same orientation.
        /// </summary>
        private void Clockwise()
        {
            foreach (var model in RotateModels)
            {
                model.Angle = model.Angle + 90;
            }
        }

        private void Anticlockwise()
        {
            foreach (var model in RotateModels)
            {
                model.Angle = model.Angle - 90;
            }
        }

        #region 操作

        /// <summary>
        /// A path that does not exist adds nothing but still refreshes the counter. CheckFileCanAdd
        /// can reject the file before any model is created.
        /// </summary>
        public override void AddFile(string path)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("旋转","添加文件","","");
                if (System.IO.File.Exists(path))
                {
                    if (!CheckFileCanAdd(path))
                    {
                        return;
                    }
                    RotateModels.Add(new RotateModel(path));
                }

                ImageTaskCount = RotateModels.Count();
            }
            catch (Exception e)
            {
                // Exceptions while adding are reported and swallowed, so the caller sees no error.
                AnalysisReportHelper.Report_ConvertRelatedEvents("旋转","添加文件","异常",e.Message);
                
            }
        }

        /// <summary>
        /// Every selected file that still exists becomes a model, and a cancelled dialog adds
        /// nothing. This overload does not call CheckFileCanAdd.
        /// </summary>
        public override void AddFile()
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("旋转","添加文件","","");
                if (OpenFileOfd.ShowDialog() == true)
                {
                    foreach (string file in OpenFileOfd.FileNames)
                    {
                        if (System.IO.File.Exists(file))
                        {
                            RotateModels.Add(new RotateModel(file));
                        }
                    }
                }

                ImageTaskCount = RotateModels.Count();
            }
            catch (Exception e)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("旋转","添加文件","异常",e.Message);
                
            }
        }

        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("旋转","清空","","");
            RotateModels.Clear();
        }

        public override void DeleteSingleTask(RotateModel model)
        {
            RotateModels.Remove(model);
        }

        /// <summary>
        /// The order matters here. The image is first rotated by Angle. It is then mirrored left to
        /// right (Flop) when ScaleX is -1, and top to bottom (Flip) when ScaleY is -1. Both mirrors
        /// act on the already rotated image.
        /// </summary>
        public override void OnExecute(RotateModel model)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("旋转","开始","","");
                model.TaskState = TaskState.Executing;
                model.Set_PvcValue();
                using (var image = new MagickImage(model.SourceFilePath))
                {
                    image.Rotate(model.Angle);
                    if (model.ScaleX == -1)
                    {
                        image.Flop();
                    }
                    if (model.ScaleY == -1)
                    {
                        image.Flip();
                    }
                    // The output keeps the source file name, either in SaveCustomPath or at the
                    // source path itself. The candidate is passed through GetNewPathForDupes and
                    // stored on the model before writing.
                    switch (CurrentSaveFolderType)
                    {
                        case SaveFolderEnum.Custom:
                            model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(
                                System.IO.Path.Combine(SaveCustomPath, model.SourceFileName));
                            break;
                        case SaveFolderEnum.SourceFile:
                        {
                            model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(model.SourceFilePath);
                            break;
                        }
                    }


                    image.Write(model.SaveFilePath);

                    model.Set_PvcCompleteState();

                    model.TaskState = TaskState.ExecuteSucceed;
                    AnalysisReportHelper.Report_ConvertRelatedEvents("旋转","结束","成功","");
                }
            }
            catch (Exception e)
            {
                // A failure anywhere above marks the model finished and failed without rethrowing,
                // so the queue never sees the exception.
                AnalysisReportHelper.Report_ConvertRelatedEvents("旋转","结束","异常",e.Message);
                
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteFailed;
            }
        }

        /// <summary>
        /// Queues a closure over this model, and OnExecute runs when the queue reaches it. The
        /// closure's parameter p is unused.
        /// </summary>
        public override void StartSingleTask(RotateModel model)
        {
            _taskQueue.Add(p =>
            {
                OnExecute(model);
                return;
            }, 0);
        }

        /// <summary>
        /// Batch start requires the account's IsVip flag. Otherwise the method reports the event,
        /// invokes OpenIntegralAction if one is set, and queues nothing.
        /// </summary>
        public override void StartAllTask()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("旋转","批量修改","","");
            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage("旋转","批量修改");
                Main.OpenIntegralAction?.Invoke("VIP", "旋转批量修改");
                return;
            }
            foreach (var model in RotateModels)
            {
                StartSingleTask(model);
            }
        }

        #endregion
    }
}
