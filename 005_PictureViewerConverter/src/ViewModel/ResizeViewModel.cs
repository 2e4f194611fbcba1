/*
 * Holds the pictures queued for resizing and the settings that decide their new size, then resizes
 * each picture with ImageMagick and writes the result. The three modes listed in ResizeTypeModels
 * are a percentage slider, a custom width and height, and one of the preset sizes in
 * CommonSizeModels. When the slider moves or the list changes, ChangeImageSize recomputes each
 * model's target width and height from that model's own size. The proportional mode reads those
 * precomputed values, while the other two modes read the view model's settings at the moment a
 * task runs. Adding files, clearing and deleting edit ResizeModels, and starting tasks hands each
 * model to the inherited queue, which calls OnExecute.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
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
    public class ResizeViewModel : ConvertBaseViewModel<ResizeModel>
    {
        /// <summary>
        /// Selected row in the task list. Nothing in this class reads it; the setter only stores
        /// the value and announces the change to bindings.
        /// </summary>
        private ResizeModel _selectResizeModel;
        /// <summary>
        /// Chosen resize mode. OnExecute switches on its ResizeType, so it must be non-null when a
        /// task runs. The constructor sets it to the first entry, which is ProportionalScaling.
        /// </summary>
        private ResizeTypeModel _selectResizeTypeModel;
        /// <summary>
        /// Preset whose Width and Height feed the CommonSize mode. The constructor selects the
        /// first preset.
        /// </summary>
        private CommonSizeModel _selectCommonSizeModel;

        public override ConvertTypeEnum CurrentConvertType { get; set; } = ConvertTypeEnum.Resize;

        public ObservableCollection<ResizeModel> ResizeModels { get; set; }
            = new ObservableCollection<ResizeModel>();

        public ObservableCollection<ResizeTypeModel> ResizeTypeModels { get; set; }
            = new ObservableCollection<ResizeTypeModel>();

        /// <summary>
        /// Percentage used by ChangeImageSize. At 100 each picture keeps its size, and
        /// RestoreDefault sets it back to 100.
        /// </summary>
        private double _sliderValue = 100;
        /// <summary>
        /// Target size for the SpecifySize mode, read only in OnExecute. Changing either value does
        /// not recompute anything in the list.
        /// </summary>
        private int _customHeight = 10;
        private int _customWidth = 10;

        public ResizeViewModel()
        {
            // The order of these three entries decides what First() selects below, so proportional
            // scaling is the default mode. The descriptions are looked up through LanguageHelper.
            ResizeTypeModels.Add(new ResizeTypeModel()
                {ResizeType = ResizeTypeEnum.ProportionalScaling, ResizeTypeDesc = LanguageHelper.GetValue("ProportionalScaling")});
            ResizeTypeModels.Add(new ResizeTypeModel()
                {ResizeType = ResizeTypeEnum.SpecifySize, ResizeTypeDesc = LanguageHelper.GetValue("SpecifySize")});
            ResizeTypeModels.Add(new ResizeTypeModel() {ResizeType = ResizeTypeEnum.CommonSize, ResizeTypeDesc = LanguageHelper.GetValue("CommonSize")});

            SelectResizeTypeModel = ResizeTypeModels.First();

            // Preset sizes for the CommonSize mode. Each Width and Height goes straight into a
            // MagickGeometry that ignores aspect ratio, so a picture is stretched to exactly this
            // box.
            CommonSizeModels.Add(new CommonSizeModel() {SizeName = "身份证", Width = 358, Height = 441});
            CommonSizeModels.Add(new CommonSizeModel() {SizeName = "护照", Width = 354, Height = 472});
            CommonSizeModels.Add(new CommonSizeModel() {SizeName = "一寸", Width = 295, Height = 413});
            CommonSizeModels.Add(new CommonSizeModel() {SizeName = "二寸", Width = 413, Height = 626});
            CommonSizeModels.Add(new CommonSizeModel() {SizeName = "缩略图", Width = 100, Height = 139});
            SelectCommonSizeModel = CommonSizeModels.First();

            RestoreDefaultCommand = new RelayCommand(RestoreDefault);

            // Detaching before attaching leaves the handler subscribed exactly once. The handler
            // refreshes the counter and the target sizes on every change.
            ResizeModels.CollectionChanged -= CollectionChanged;
            ResizeModels.CollectionChanged += CollectionChanged;
        }

        public RelayCommand RestoreDefaultCommand { get; set; }

        public ResizeModel SelectResizeModel
        {
            get { return _selectResizeModel; }
            set
            {
                _selectResizeModel = value;
                RaisePropertyChanged(nameof(SelectResizeModel));
            }
        }

        public ResizeTypeModel SelectResizeTypeModel
        {
            get { return _selectResizeTypeModel; }
            set
            {
                _selectResizeTypeModel = value;
                RaisePropertyChanged(nameof(SelectResizeTypeModel));
            }
        }

        /// <summary>
        /// Setting the slider recomputes every queued model's target size at once, so the list
        /// shows the new dimensions before any task starts.
        /// </summary>
        public double SliderValue
        {
            get { return _sliderValue; }
            set
            {
                _sliderValue = value;
                RaisePropertyChanged(nameof(SliderValue));
                ChangeImageSize();
            }
        }

        public int CustomHeight
        {
            get { return _customHeight; }
            set
            {
                _customHeight = value;
                RaisePropertyChanged("CustomHeight");
            }
        }

        public int CustomWidth
        {
            get { return _customWidth; }
            set
            {
                _customWidth = value;
                RaisePropertyChanged("CustomWidth");
            }
        }

        public ObservableCollection<CommonSizeModel> CommonSizeModels { get; set; }
            = new ObservableCollection<CommonSizeModel>();

        public CommonSizeModel SelectCommonSizeModel
        {
            get { return _selectCommonSizeModel; }
            set
            {
                _selectCommonSizeModel = value;
                RaisePropertyChanged("SelectCommonSizeModel");
            }
        }


        /// <summary>
        /// Keeps the task counter in step with the list for every add, remove and clear; an added
        /// task takes the current percentage.
        /// </summary>
        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImageTaskCount = ResizeModels.Count();
            // All models are recomputed, not only the added ones. This does no harm, because each
            // target depends only on the model's own size and the slider.
            ChangeImageSize();
        }

        private void RestoreDefault()
        {
            // It goes through the property rather than the field, so the change is raised and the
            // sizes are recomputed. At 100 each target equals the model's Width and Height.
            SliderValue = 100;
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
                AnalysisReportHelper.Report_ConvertRelatedEvents("改尺寸","添加文件","","");
                if (System.IO.File.Exists(path))
                {
                    if (!CheckFileCanAdd(path))
                    {
                        return;
                    }
                    ResizeModels.Add(new ResizeModel(path));
                }

                ImageTaskCount = ResizeModels.Count();
            }
            catch (Exception e)
            {
                // Any exception while adding is reported and swallowed. The caller sees no error,
                // and the list keeps whatever was added before the failure.
                AnalysisReportHelper.Report_ConvertRelatedEvents("改尺寸","添加文件","异常",e.Message);
                
            }
        }

        /// <summary>
        /// Every selected file that still exists becomes a model, and a cancelled dialog adds
        /// nothing. Unlike the single-path overload, this one does not call CheckFileCanAdd.
        /// </summary>
        public override void AddFile()
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("改尺寸","添加文件","","");
                if (OpenFileOfd.ShowDialog() == true)
                {
                    foreach (string file in OpenFileOfd.FileNames)
                    {
                        if (System.IO.File.Exists(file))
                        {
                            ResizeModels.Add(new ResizeModel(file));
                        }
                    }
                }

                ImageTaskCount = ResizeModels.Count();
            }
            catch (Exception e)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("改尺寸","添加文件","异常",e.Message);
                
            }
        }

        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("改尺寸","清空","","");
            ResizeModels.Clear();
        }

        public override void DeleteSingleTask(ResizeModel model)
        {
            ResizeModels.Remove(model);
        }

        /// <summary>
        /// Runs one resize on the calling thread, which is the queue when the call comes through
        /// StartSingleTask. It sets Executing, then loads, resizes, picks an output path and
        /// writes. Success and failure both call Set_PvcCompleteState; only the final TaskState
        /// differs.
        /// </summary>
        public override void OnExecute(ResizeModel model)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("改尺寸","开始","","");
                model.TaskState = TaskState.Executing;
                model.Set_PvcValue();

                // GIFs are loaded as a collection so every frame is resized and written back; a
                // single MagickImage would keep only the first frame. Coalescing first makes each
                // frame a whole picture, so frames stored as offset parts scale in place.
                if (System.IO.Path.GetExtension(model.SourceFilePath).ToLowerInvariant() == ".gif")
                {
                    using (MagickImageCollection images = new MagickImageCollection(model.SourceFilePath))
                    {
                        images.Coalesce();
                        // The mode, and the custom or preset sizes, are read now, when the task
                        // runs, not when it was queued.
                        switch (SelectResizeTypeModel.ResizeType)
                        {
                            case ResizeTypeEnum.ProportionalScaling:

                                // Without IgnoreAspectRatio each frame is fitted inside this box
                                // with its shape kept, and ChangeImageSize already gave the box
                                // the source's shape. Example: at a slider of 50, an 800x600 GIF
                                // gets a 400x300 box.
                                MagickGeometry geometry = new MagickGeometry((uint)model.AfterModificationWidth,
                                    (uint)model.AfterModificationHeight);
                                foreach (var image in images)
                                {
                                    image.Resize(geometry);
                                }

                                break;
                            case ResizeTypeEnum.SpecifySize:
                                // IgnoreAspectRatio makes each frame exactly CustomWidth by
                                // CustomHeight. A 600x600 frame with 300 and 100 becomes 300x100,
                                // where a plain fit would give 100x100.
                                MagickGeometry customSizeGeometry = new MagickGeometry((uint)CustomWidth,
                                    (uint)CustomHeight)
                                {
                                    IgnoreAspectRatio = true //是否忽略比例
                                };
                                foreach (var image in images)
                                {
                                    image.Resize(customSizeGeometry);
                                }

                                break;
                            case ResizeTypeEnum.CommonSize:
                                MagickGeometry commonSizeGeometry = new MagickGeometry((uint)SelectCommonSizeModel.Width,
                                    (uint)SelectCommonSizeModel.Height)
                                {
                                    IgnoreAspectRatio = true //是否忽略比例
                                };
                                foreach (var image in images)
                                {
                                    image.Resize(commonSizeGeometry);
                                }

                                break;
                        }

                        // The output keeps the source file name. Custom places it in
                        // SaveCustomPath and SourceFile uses the source path itself. Either
                        // candidate is passed through GetNewPathForDupes, and the result is stored
                        // on the model before writing.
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


                        // Writing the whole collection puts every resized frame in the output
                        // file.
                        images.Write(model.SaveFilePath);

                        model.Set_PvcCompleteState();

                        model.TaskState = TaskState.ExecuteSucceed;
                        AnalysisReportHelper.Report_ConvertRelatedEvents("改尺寸","结束","成功","");
                    }
                }
                else
                {
                    using (MagickImage image = new MagickImage(model.SourceFilePath))
                    {
                        switch (SelectResizeTypeModel.ResizeType)
                        {
                            case ResizeTypeEnum.ProportionalScaling:
                                // Resize with two numbers keeps the aspect ratio and fits the
                                // picture within the precomputed box.
                                image.Resize((uint)model.AfterModificationWidth, (uint)model.AfterModificationHeight);
                                break;
                            case ResizeTypeEnum.SpecifySize:
                                // This is the same exact-size stretch as the GIF branch, applied
                                // to a single image.
                                MagickGeometry customSizeGeometry = new MagickGeometry((uint)CustomWidth,
                                    (uint)CustomHeight)
                                {
                                    IgnoreAspectRatio = true //是否忽略比例
                                };
                                image.Resize(customSizeGeometry);
                                break;
                            case ResizeTypeEnum.CommonSize:
                                MagickGeometry commonSizeGeometry = new MagickGeometry((uint)SelectCommonSizeModel.Width,
                                    (uint)SelectCommonSizeModel.Height)
                                {
                                    IgnoreAspectRatio = true //是否忽略比例
                                };
                                image.Resize(commonSizeGeometry);
                                break;
                        }

                        // The output path rules are the same as in the GIF branch.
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
                        AnalysisReportHelper.Report_ConvertRelatedEvents("改尺寸","结束","成功","");
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while loading, resizing or writing ends up here. The model is marked
                // finished and failed, and the exception is not rethrown, so it does not reach the
                // queue.
                AnalysisReportHelper.Report_ConvertRelatedEvents("改尺寸","结束","异常",e.Message);
                
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteFailed;
            }
        }

        /// <summary>
        /// Queues a closure over this model, and OnExecute runs when the queue reaches it. The
        /// closure ignores its parameter p.
        /// </summary>
        public override void StartSingleTask(ResizeModel model)
        {
            _taskQueue.Add(p =>
            {
                OnExecute(model);
                return;
            }, 0);
        }

        /// <summary>
        /// Batch start depends on the account's IsVip flag. Without it, the method reports the
        /// event, invokes OpenIntegralAction if one is set, and queues nothing. With it, each model
        /// is queued in list order, whatever its current TaskState.
        /// </summary>
        public override void StartAllTask()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("改尺寸","批量修改","","");
            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage("改尺寸","批量修改");
                Main.OpenIntegralAction?.Invoke("VIP", "改尺寸批量修改");
                return;
            }
            foreach (var model in ResizeModels)
            {
                StartSingleTask(model);
            }
        }

        /// <summary>
        /// Each target is the model's own size times SliderValue / 100, and the int cast truncates
        /// the result. Example: a slider of 25 turns 1000x500 into 250x125, and a slider of 50
        /// turns a width of 999 into 499.5, which becomes 499. Only the proportional mode reads
        /// these values.
        /// </summary>
        public void ChangeImageSize()
        {
            foreach (var model in ResizeModels)
            {
                model.AfterModificationHeight = (int) (model.Height * (SliderValue / 100));
                model.AfterModificationWidth = (int) (model.Width * (SliderValue / 100));
            }
        }
        #endregion
    }
}
