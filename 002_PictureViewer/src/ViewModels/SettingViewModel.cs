/*
 * Backs a settings window. It loads a few on/off options from the app's local store, builds a
 * fixed list of localized hotkey rows, and marks which image extensions are set to open with this
 * program by reading a comma-separated registry value under the current user. The view edits the
 * bound properties and extension check boxes, and nothing is stored until ApplyCommand runs
 * OnApply. OnApply writes the options back to the store, turns self-starting on or off, broadcasts
 * the wheel mode, rewrites the registry values and registers the file associations again before
 * closing the window. Reset and the two select commands only change the in-memory state.
 */
using Torlavex.AppBase;
using Torlavex.Common;
using Torlavex.UI.Mvvm;
using TorlaVex.Config;
using TorlaVexZip.FileAssociation;
using PictureViewer.Analysis;
using PictureViewer.Helper;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static System.Net.Mime.MediaTypeNames;

namespace PictureViewer.ViewModels
{
    public class SettingViewModel: UIVm
    {
        public ObservableCollection<object> HotKeys { get; } = new ObservableCollection<object>();
        /// <summary>
        /// One entry per extension in FileExtensionsHelper.ExtDefaultApp_All, in that order;
        /// IsChecked marks the ones OnApply associates with the program.
        /// </summary>
        private ObservableCollection<Models.FormatAssociation> extensions= new ObservableCollection<Models.FormatAssociation>();
        public ObservableCollection<Models.FormatAssociation> Extensions 
        {
            get => extensions;
            set => SetValue(ref extensions, value);
        }


        /// <summary>
        /// Mirrors the isAssociationOpen registry value. OnApply writes it back, but it plays no
        /// part in deciding which extensions get registered.
        /// </summary>
        private bool isAssociations;
        public bool IsAssociations
        {
            get => isAssociations;
            set => SetValue(ref isAssociations, value);
        }

        private bool rotateMode;
        public bool RotateMode
        {
            get => rotateMode;
            set => SetValue(ref rotateMode, value);
        }
        private bool scrollWheelMode;
        public bool ScrollWheelMode
        {
            get => scrollWheelMode; 
            set => SetValue(ref scrollWheelMode, value);
        }
        /// <summary>
        /// Starts true so that a missing store key reads as on; the constructor only overwrites it
        /// when the key exists.
        /// </summary>
        private bool isSaveMianWindowSizeLocation=true;
        public bool IsSaveMianWindowSizeLocation
        {
            get => isSaveMianWindowSizeLocation; 
            set => SetValue(ref isSaveMianWindowSizeLocation, value);
        }
        private bool isBootAutoRunApplication=true;
        public bool IsBootAutoRunApplication
        {
            get => isBootAutoRunApplication; 
            set => SetValue(ref isBootAutoRunApplication, value);
        }
        /// <summary>
        /// Unlike the two options above, a missing key here is not written back to the store at
        /// load; the field just keeps this default until Apply.
        /// </summary>
        private bool isPersonalizedRecommendationsOpen=true;
        public bool IsPersonalizedRecommendationsOpen
        {
            get=> isPersonalizedRecommendationsOpen; 
            set=>SetValue(ref isPersonalizedRecommendationsOpen, value);
        }
        public ICommand AllSelectCommand { get; set; }
        public ICommand CancelAllSelectCommand { get; set; }
        public ICommand ApplyCommand { get; set; }
        public ICommand ResetCommand { get; set;}

       
        /// <summary>
        /// The executable registered as the handler for checked extensions and the icon shown for
        /// them; both sit in the application's base directory.
        /// </summary>
        static string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CyteRio.exe");
        static string icoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "AssociationIcon.ico");
        /// <summary>
        /// Any exception while loading is logged and ends the constructor, so every step after the
        /// failing one (later settings, the extension list, the check marks) keeps its default.
        /// </summary>
        public SettingViewModel()
        {
            try
            {
               
                AllSelectCommand =new UICommand( OnAllSelect);
                CancelAllSelectCommand= new UICommand(OnCancelAllSelect);
                ApplyCommand=new UICommand<Window>(OnApply);
                ResetCommand=new UICommand<int>(OnReset);
                // Display-only rows built as anonymous objects with text and hotkey properties, so
                // the view has to bind by those exact lower-case names; text is looked up in the
                // current language, while hotkey is a literal.
                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Previous"),
                    hotkey = "←、↑、PgUp"
                });

                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Next"),
                    hotkey = "→、↓、PgDn"
                });

                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("OpenImage"),
                    hotkey = "Ctrl + O"
                });
                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Copy"),
                    hotkey = "Ctrl + C"
                });
                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("SaveAs"),
                    hotkey = "Ctrl + A"
                });

                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Leftrotation"),
                    hotkey = "Ctrl + L"
                });

                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Rightrotation"),
                    hotkey = "Ctrl + R"
                });
                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Rename"),
                    hotkey = "Ctrl + M"
                });
                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Print"),
                    hotkey = "Ctrl + P"
                });

                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Delete"),
                    hotkey = "DEL"
                });
                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Enlarged"),
                    hotkey = "+"
                });
                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Reduce"),
                    hotkey = "-"
                });
                HotKeys.Add(new
                {
                    text = PictureViewer.Tool.Help.LanguageHelper.GetValue("Slideshow"),
                    hotkey = "F5"
                });

                // The TryGet result is ignored for these two keys, so a missing key leaves the out
                // value at false.
                Torlavex.AppBase.StoreEx.TryGet(AppManager.Current.DataManager.LocalStore, "RotateMode", out bool rotateMode);
                RotateMode = rotateMode;
                Torlavex.AppBase.StoreEx.TryGet(AppManager.Current.DataManager.LocalStore, "ScrollWheelMode", out bool scrollWheelMode);
                ScrollWheelMode = scrollWheelMode;
               // When the key is absent, the store is seeded with true to match the field's
               // initial value, so later reads find it.
               if( Torlavex.AppBase.StoreEx.TryGet(AppManager.Current.DataManager.LocalStore, "IsSaveMianWindowSizeLocation", out bool isSaveMianWindowSizeLocation))
                {
                    IsSaveMianWindowSizeLocation = isSaveMianWindowSizeLocation;
                }
               else
                {
                    AppManager.Current.DataManager.LocalStore.Set("IsSaveMianWindowSizeLocation", true);
                }
                if(Torlavex.AppBase.StoreEx.TryGet(AppManager.Current.DataManager.LocalStore, "IsBootAutoRunApplication", out bool isBootAutoRunApplication))
                {
                    IsBootAutoRunApplication = isBootAutoRunApplication;
                }
                else
                {
                    AppManager.Current.DataManager.LocalStore.Set("IsBootAutoRunApplication", true);
                }
                if (Torlavex.AppBase.StoreEx.TryGet(AppManager.Current.DataManager.LocalStore, "IsPersonalizedRecommendationsOpen", out bool isPersonalizedRecommendationsOpen))
                {
                    IsPersonalizedRecommendationsOpen = isPersonalizedRecommendationsOpen;
                }
                foreach (var item in FileExtensionsHelper.ExtDefaultApp_All)
                {
                    Extensions.Add(new Models.FormatAssociation
                    {
                        Extension = item
                    }); 
                }
                // Registry.GetValue returns the "False" default when the value is missing but null
                // when the key itself is absent, and the empty check below turns null into false.
                // Any other text that bool.Parse can't read throws, which skips the rest of the
                // constructor.
                var isAssociationOpen = Microsoft.Win32.Registry.GetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "isAssociationOpen", "False")?.ToString();
                if (string.IsNullOrEmpty(isAssociationOpen))
                {
                    IsAssociations = false;
                }
                else
                {
                    IsAssociations = bool.Parse(isAssociationOpen);
                }
                // When the value or its key is missing, the default joins every known extension, so
                // all boxes start checked.
                var allAssociations = string.Join(",", FileExtensionsHelper.ExtDefaultApp_All);
                var associationStr = Microsoft.Win32.Registry.GetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "association", allAssociations)?.ToString() ?? allAssociations;
                // Example: "jpg,png" splits into two entries, and only extensions that exactly
                // equal one of them (ordinal, case-sensitive) get checked. An empty stored string
                // splits into one empty entry, so the length test is what leaves every box
                // unchecked.
                var associations = associationStr.Split(',');
                if (associationStr.Length > 0 && associations.Count() > 0)
                {
                    foreach (var item in Extensions)
                    {
                        foreach (var association in associations)
                        {
                            if (item.Extension.Equals(association))
                            {
                                item.IsChecked = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TorlavexDev.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Index 0 restores the general options and index 1 checks every extension again; other
        /// values do nothing. Each branch first reports the reset with a tab label. Nothing is
        /// saved here, so the window still has to be applied for the reset to last.
        /// </summary>
        private void OnReset(int index)
        {
            
            if (index == 0)
            {
                AnalysisReportHelper.Report_SetupResetClick("常规");
                RotateMode = false;
                ScrollWheelMode = false;
                IsSaveMianWindowSizeLocation = true;
                IsPersonalizedRecommendationsOpen = true;
                IsBootAutoRunApplication = true;

            }
            else if (index == 1)
            {
                AnalysisReportHelper.Report_SetupResetClick("文件关联");
                foreach (var item in Extensions)
                {
                    item.IsChecked = true;
                }
            }
        }

        private void OnApply(Window window)
        {
            
            // All five options are written whether or not they changed, so afterwards the store
            // holds exactly the dialog's current values.
            AppManager.Current.DataManager.LocalStore.Set("RotateMode", RotateMode);
            AppManager.Current.DataManager.LocalStore.Set("ScrollWheelMode", ScrollWheelMode);
            AppManager.Current.DataManager.LocalStore.Set("IsSaveMianWindowSizeLocation", IsSaveMianWindowSizeLocation);
            AppManager.Current.DataManager.LocalStore.Set("IsBootAutoRunApplication", IsBootAutoRunApplication);
            AppManager.Current.DataManager.LocalStore.Set("IsPersonalizedRecommendationsOpen", IsPersonalizedRecommendationsOpen);
            
            // Turning off size and location saving also deletes the stored bounds and window
            // state, so no earlier values remain in the store.
            if (IsSaveMianWindowSizeLocation==false)
            {
                AppManager.Current.DataManager.LocalStore.Delete("MianWindowRestoreBounds");
                AppManager.Current.DataManager.LocalStore.Delete("MainWindowState");
            }
            // Self-starting is set on every Apply, not only when this option changed.
            if (IsBootAutoRunApplication==true)
            {
                SelfStartingHelper.SelfRunning(true);
            }
            else
            {
                SelfStartingHelper.SelfRunning( false);
            }
            // Sent with the token "ScrollWheelMode", so only recipients registered for that token
            // and the bool type receive the new value.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<bool>(ScrollWheelMode, "ScrollWheelMode");
            // Checked extensions in list order. Joined with commas this is the same format the
            // constructor splits: jpg and png become "jpg,png".
            var list = Extensions.Where(x => x.IsChecked).Select(c => c.Extension).ToList();
            Microsoft.Win32.Registry.SetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "association", string.Join(",", list));
            // The bool is stored as its text ("True" or "False"), which the constructor reads back
            // with bool.Parse.
            Microsoft.Win32.Registry.SetValue($@"HKEY_CURRENT_USER\SOFTWARE\TorlaVex\{AccountConfig.ProgIdPrefix}", "isAssociationOpen", IsAssociations);
            // Associations for every known extension are cleared first, so unchecked ones lose
            // theirs; only the checked list is then registered again, and with none checked
            // nothing is registered.
            FileExtensionsHelper.CancelDefaultApp(AccountConfig.ProgIdPrefix, FileExtensionsHelper.ExtDefaultApp_All);
            if (list.Count > 0)
            {
                FileExtensionsHelper.SetDefaultApp(AccountConfig.ProgIdPrefix, exePath, icoPath, list.ToArray());
            }

            AnalysisReportHelper.Report_SetupApplyClick(RotateMode, ScrollWheelMode, list);

            // Closes the window passed as the command parameter, after all store and registry
            // writes.
            window.Close();
        }

        /// <summary>
        /// Clears every check box; the registry is untouched until Apply.
        /// </summary>
        private void OnCancelAllSelect()
        {
            foreach (var item in Extensions)
            {
                item.IsChecked = false;
            }
        }

        /// <summary>
        /// Checks every box; like the other commands, this takes effect only through Apply.
        /// </summary>
        private void OnAllSelect()
        {
            foreach (var item in Extensions)
            {
                item.IsChecked = true;
            }
        }
    }
}
