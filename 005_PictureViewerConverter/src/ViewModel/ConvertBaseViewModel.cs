/*
 * Holds what every converter page shares, for a page whose list items are of type T. It keeps the
 * task queue, the task count, the save-folder choice, and commands bound to abstract task methods
 * that each page implements. A page adds files through AddFile, which can be filtered with
 * CheckFileCanAdd, and queues work through StartSingleTask or StartAllTask. SelectSaveFolder sets
 * SaveCustomPath and switches CurrentSaveFolderType to Custom in the same step, so a page's save
 * logic can read the two together.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ImageMagick;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Interface;
using PictureViewer.Converter.Util;
using System;
using System.Collections.Specialized;
using System.IO;

namespace PictureViewer.Converter.ViewModel
{
    /// <summary>
    /// 转换页面基类: the task list commands, the queue and the save folder every page shares.
    /// </summary>
    public abstract class ConvertBaseViewModel<T> : ViewModelBase, IConvertBaseViewModel
    {
        /// <summary>
        /// Derived pages queue their conversions here.
        /// </summary>
        protected TaskQueueHelper _taskQueue = new TaskQueueHelper();

        private int _imageTaskCount;
        /// <summary>
        /// Pages write beside the source file until the user picks a folder; the custom folder
        /// starts at the desktop.
        /// </summary>
        private SaveFolderEnum _currentSaveFolderType = SaveFolderEnum.SourceFile;
        private string _saveCustomPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

        protected ConvertBaseViewModel()
        {
            // The commands are created in the base constructor but call the overrides, so each
            // page gets its own behaviour without wiring them. The generic commands receive the
            // list item as their parameter.
            AddFileCommand = new RelayCommand(AddFile);
            ClearCollectionCommand = new RelayCommand(ClearCollection);
            DeleteSingleTaskCommand = new RelayCommand<T>(DeleteSingleTask);
            StartSingleTaskCommand = new RelayCommand<T>(StartSingleTask);
            StartAllTaskCommand = new RelayCommand(StartAllTask);
            SelectSaveFolderCommand = new RelayCommand(SelectSaveFolder);
        }

        public abstract ConvertTypeEnum CurrentConvertType { get; set; }

        public RelayCommand AddFileCommand { get; }
        public RelayCommand ClearCollectionCommand { get; }
        public RelayCommand<T> DeleteSingleTaskCommand { get; }
        public RelayCommand<T> StartSingleTaskCommand { get; }
        public RelayCommand StartAllTaskCommand { get; }
        public RelayCommand SelectSaveFolderCommand { get; }

        public ImageFileDialog OpenFileOfd { get; } = new ImageFileDialog();

        public int ImageTaskCount
        {
            get => _imageTaskCount;
            set { _imageTaskCount = value; RaisePropertyChanged(); }
        }

        public SaveFolderEnum CurrentSaveFolderType
        {
            get => _currentSaveFolderType;
            set { _currentSaveFolderType = value; RaisePropertyChanged(); }
        }

        public string SaveCustomPath
        {
            get => _saveCustomPath;
            set { _saveCustomPath = value; RaisePropertyChanged(); }
        }

        public abstract void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
        public abstract void AddFile();
        public abstract void AddFile(string path);
        public abstract void ClearCollection();
        public abstract void DeleteSingleTask(T model);
        public abstract void OnExecute(T model);
        public abstract void StartSingleTask(T model);
        public abstract void StartAllTask();

        /// <summary>
        /// Drawings for the CAD page, otherwise files Magick.NET can read.
        /// </summary>
        public bool CheckFileCanAdd(string path)
        {
            if (CurrentConvertType == ConvertTypeEnum.Cad2Image)
            {
                // Lower-casing lets .DWG or .Dxf pass. A path with no extension gives an empty
                // string and is refused.
                var extension = Path.GetExtension(path).ToLower();
                return extension == ".dwg" || extension == ".dxf";
            }
            // Magick.NET gives null for a format it does not know, and the comparison with true
            // turns that into false.
            return MagickFormatInfo.Create(path)?.SupportsReading == true;
        }

        private void SelectSaveFolder()
        {
            // The dialog opens at the current custom folder and is disposed after it closes.
            using var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = SaveCustomPath };
            // A cancelled dialog leaves both the path and the folder type as they were.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SaveCustomPath = dialog.SelectedPath;
                CurrentSaveFolderType = SaveFolderEnum.Custom;
            }
        }
    }
}
