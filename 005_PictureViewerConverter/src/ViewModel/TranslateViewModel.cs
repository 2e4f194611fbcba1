/*
 * Holds a list of image files, translates the text in each through an image translation tool, and
 * writes each result as a .txt file, either beside the source or in a custom folder. Files enter
 * through AddFile, and the handler on TranslateModels keeps ImageTaskCount equal to the list size.
 * StartSingleTask and StartAllTask put OnExecute calls on the inherited task queue. OnExecute
 * reads SelectToLanguageModel, which the constructor sets to the first entry in ToLanguage, and
 * moves each model's TaskState from Executing to ExecuteSucceed or ExecuteFailed. Batch runs are
 * allowed only when the signed-in user is VIP.
 */
using Torlavex.AppBase;
using PictureViewer.Analysis;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Helper;
using PictureViewer.Converter.Models;
using PictureViewer.Converter.Tools;
using PictureViewer.Converter.Util;
using PictureViewer.Tool.Help;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace PictureViewer.Converter.ViewModel
{
    public class TranslateViewModel : ConvertBaseViewModel<TranslateModel>
    {
        /// <summary>
        /// Overridden so the shared base logic treats this view model as the translate conversion.
        /// </summary>
        public override ConvertTypeEnum CurrentConvertType { get; set; } = ConvertTypeEnum.Translate;

        /// <summary>
        /// Task list bound to the view; the CollectionChanged subscription made in the constructor
        /// keeps ImageTaskCount in step with every add, remove and clear.
        /// </summary>
        public ObservableCollection<TranslateModel> TranslateModels { get; set; } = new ObservableCollection<TranslateModel>();

        /// <summary>
        /// Target languages offered to the user; the Language enum name of the chosen entry is sent
        /// as the target code, so renaming an enum member changes what the translation tool
        /// receives.
        /// </summary>
        public ObservableCollection<TranslateLanguageModel> ToLanguage { get; set; } =
                                           new ObservableCollection<TranslateLanguageModel>();

        public TranslateViewModel()
        {
            // Builds the 20 target entries in display order; descriptions are fetched from
            // LanguageHelper once, so they follow the UI language in effect when the view model is
            // constructed.
            foreach (var model in new List<TranslateLanguageModel>
            {
                 new TranslateLanguageModel
                {
                    Language = TranslateLanguage.en,
                    LanguageDesc =LanguageHelper. GetValue("Translation_English")
                },
                 new TranslateLanguageModel
                {
                    Language = TranslateLanguage.zh,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Chinese")
                },
                  new TranslateLanguageModel
                {
                    Language = TranslateLanguage.jp,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Japanese")
                },
                   new TranslateLanguageModel
                {
                    Language = TranslateLanguage.kor,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Korean")
                },
                    new TranslateLanguageModel
                {
                    Language = TranslateLanguage.pt,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Portuguese")
                },
                     new TranslateLanguageModel
                {
                    Language = TranslateLanguage.fra,
                    LanguageDesc = LanguageHelper.GetValue("Translation_French")
                },
                      new TranslateLanguageModel
                {
                    Language = TranslateLanguage.de,
                    LanguageDesc =LanguageHelper. GetValue("Translation_German")
                },
                       new TranslateLanguageModel
                {
                    Language = TranslateLanguage.it,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Italian")
                },
                        new TranslateLanguageModel
                {
                    Language = TranslateLanguage.spa,
                    LanguageDesc =LanguageHelper. GetValue("Translation_Spanish")
                },
                         new TranslateLanguageModel
                {
                    Language = TranslateLanguage.ru,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Russian")
                },
                          new TranslateLanguageModel
                {
                    Language = TranslateLanguage.nl,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Dutch")
                },
                           new TranslateLanguageModel
                {
                    Language = TranslateLanguage.may,
                    LanguageDesc =LanguageHelper. GetValue("Translation_Malay")
                },
                            new TranslateLanguageModel
                {
                    Language = TranslateLanguage.dan,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Danish")
                },
                             new TranslateLanguageModel
                {
                    Language = TranslateLanguage.swe,
                    LanguageDesc =LanguageHelper. GetValue("Translation_Swedish")
                },
                              new TranslateLanguageModel
                {
                    Language = TranslateLanguage.id,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Indonesian")
                },
                               new TranslateLanguageModel
                {
                    Language = TranslateLanguage.pl,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Polish")
                },
                                new TranslateLanguageModel
                {
                    Language = TranslateLanguage.rom,
                    LanguageDesc =LanguageHelper. GetValue("Translation_Romanian")
                },
                                 new TranslateLanguageModel
                {
                    Language = TranslateLanguage.tr,
                    LanguageDesc =LanguageHelper. GetValue("Translation_Turkish")
                },
                                 new TranslateLanguageModel
                {
                    Language = TranslateLanguage.el,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Greek")
                },
                                  new TranslateLanguageModel
                {
                    Language = TranslateLanguage.hu,
                    LanguageDesc = LanguageHelper.GetValue("Translation_Hungarian")
                }
            })
            {
                ToLanguage.Add(model);
            }

            // English, the first entry, becomes the default target; OnExecute dereferences this
            // property, so it must not be null when a task runs.
            SelectToLanguageModel = ToLanguage.First();

            // Removing before adding leaves exactly one subscription, so each collection change
            // updates the count once.
            TranslateModels.CollectionChanged -= CollectionChanged;

            TranslateModels.CollectionChanged += CollectionChanged;
        }

        private TranslateLanguageModel _selectTranslateLanguageModel;
        /// <summary>
        /// Holds a selected language and raises change notification for binding; OnExecute does not
        /// read it.
        /// </summary>
        public TranslateLanguageModel SelectTranslateLanguageModel
        {
            get { return _selectTranslateLanguageModel; }
            set
            {
                _selectTranslateLanguageModel = value;
                this.RaisePropertyChanged("SelectTranslateLanguageModel");
            }
        }

        private TranslateLanguageModel _selectToLanguageModel;
        /// <summary>
        /// Target language read by OnExecute; set by the constructor and afterwards by the view's
        /// binding.
        /// </summary>
        public TranslateLanguageModel SelectToLanguageModel
        {
            get { return _selectToLanguageModel; }
            set
            {
                _selectToLanguageModel = value;
                this.RaisePropertyChanged("SelectToLanguageModel");
            }
        }

        /// <summary>
        /// Recounts after every add, remove or Clear (a Clear raises Reset and gives 0), so the
        /// count shown never lags the list.
        /// </summary>
        public override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImageTaskCount = TranslateModels.Count();
        }

        /// <summary>
        /// Adds one file by path; a missing path or a file rejected by CheckFileCanAdd is skipped
        /// without any message, and any exception is reported as an analytics event rather than
        /// rethrown.
        /// </summary>
        public override void AddFile(string path)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("翻译", "添加文件", "", "");

                if (File.Exists(path))
                {
                    //先简单判断。
                    if (!CheckFileCanAdd(path))
                    {
                        return;
                    }

                    TranslateModels.Add(new TranslateModel(path));
                }

                ImageTaskCount = TranslateModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("翻译", "添加文件", "异常", ex.Message);
            }
        }

        /// <summary>
        /// Adds every file picked in the open dialog; these picks are checked only for existence
        /// and are not passed through CheckFileCanAdd. A cancelled dialog adds nothing but still
        /// recounts.
        /// </summary>
        public override void AddFile()
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("翻译", "添加文件", "", "");

                if (OpenFileOfd.ShowDialog()==true)
                {
                    foreach (string fileName in OpenFileOfd.FileNames)
                    {
                        if (File.Exists(fileName))
                        {
                            TranslateModels.Add(new TranslateModel(fileName));
                        }
                    }
                }

                ImageTaskCount = TranslateModels.Count();
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("翻译", "添加文件", "异常", ex.Message);
            }
        }

        public override void ClearCollection()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("翻译", "清空", "", "");
            TranslateModels.Clear();
        }

        /// <summary>
        /// Removing a model that is not in the list does nothing; a model already placed on the
        /// queue still runs, because OnExecute never checks the collection.
        /// </summary>
        public override void DeleteSingleTask(TranslateModel model)
        {
            TranslateModels.Remove(model);
        }

        /// <summary>
        /// Runs one translation synchronously on the calling thread, which is the queue's worker
        /// when started through StartSingleTask. The tool is called with "auto" as the source and
        /// the enum name of the chosen target, and blocking on its task means OnExecute returns
        /// only after the result is saved or the failure is recorded.
        /// </summary>
        public override void OnExecute(TranslateModel model)
        {
            try
            {
                AnalysisReportHelper.Report_ConvertRelatedEvents("翻译", "开始", "", "");

                model.TaskState = TaskState.Executing;
                model.Set_PvcValue();
                var result = BaiduTranslateApiTool.TranslateImage
                    (model.SourceFilePath, "auto", SelectToLanguageModel.Language.ToString()).GetAwaiter().GetResult();

                // Item1 is the success flag and Item2 the translated text; a false flag marks the
                // task failed without writing a file or reporting an end event.
                if (result.Item1)
                {
                    model.TranslateContent = result.Item2;

                    // The output name is SourceFilePathWithoutExtension plus ".txt", passed
                    // through GetNewPathForDupes; if the save folder type matches neither case,
                    // SaveFilePath keeps whatever value it held before.
                    switch (CurrentSaveFolderType)
                    {
                        case SaveFolderEnum.Custom:
                            {
                                model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(SaveCustomPath, model.SourceFilePathWithoutExtension + ".txt"));
                            }
                            break;
                        case SaveFolderEnum.SourceFile:
                            {
                                model.SaveFilePath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(model.SourceFilePathFolder, model.SourceFilePathWithoutExtension + ".txt"));
                            }
                            break;
                    }

                    // The file is written before the state turns succeeded, so an exception during
                    // saving lands in the catch and marks the task failed.
                    SaveFileTool.SaveAsText(model.SaveFilePath, model.TranslateContent);
                    model.Set_PvcCompleteState();
                    model.TaskState = TaskState.ExecuteSucceed;
                    AnalysisReportHelper.Report_ConvertRelatedEvents("翻译", "结束", "成功", "");
                }
                else
                {
                    model.Set_PvcCompleteState();
                    model.TaskState = TaskState.ExecuteFailed;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null SelectToLanguageModel or from saving,
                // is reported with its message and ends the task as failed, so the exception does
                // not escape OnExecute.
                AnalysisReportHelper.Report_ConvertRelatedEvents("翻译", "结束", "异常", ex.Message);
                model.Set_PvcCompleteState();
                model.TaskState = TaskState.ExecuteFailed;
            }
        }

        /// <summary>
        /// Queues the work rather than running it: the closure captures this model and ignores its
        /// own argument, and OnExecute runs later when the inherited queue reaches it.
        /// </summary>
        public override void StartSingleTask(TranslateModel model)
        {
            _taskQueue.Add(new TaskAction(p =>
            {
                OnExecute(model);
            }));
        }

        /// <summary>
        /// Non-VIP users get the VIP page, shown only if OpenIntegralAction has a handler, and
        /// nothing is queued. VIP users get one queued task per model in list order, whatever its
        /// current state, so models that already finished run again.
        /// </summary>
        public override void StartAllTask()
        {
            AnalysisReportHelper.Report_ConvertRelatedEvents("翻译", "批量修改", "", "");

            if (!AppManager.Current.Account.User.IsVip)
            {
                AnalysisReportHelper.Report_OpenVipPage("翻译", "批量修改");
                Main.OpenIntegralAction?.Invoke("VIP", "翻译批量修改");
                return;
            }

            foreach (var model in TranslateModels)
            {
                StartSingleTask(model);
            }
        }
    }
}
