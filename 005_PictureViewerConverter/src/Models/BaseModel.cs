/*
 * Holds one converter task: its source path and the parts derived from it, where the result was
 * saved, its state and a 0 to 100 progress. Each settable property raises change notifications
 * through MVVM Light's ViewModelBase, so bound rows update.
 */
using GalaSoft.MvvmLight;
using PictureViewer.Converter.Enums;
using System.IO;

namespace PictureViewer.Converter.Models
{
    /// <summary>
    /// 任务基类: the source file of one task, where its result went, its state and progress.
    /// </summary>
    public class BaseModel : ViewModelBase
    {
        private string _sourceFilePath;
        private string _saveFilePath;
        /// <summary>
        /// Every task starts out as Waiting.
        /// </summary>
        private TaskState _taskState = TaskState.Waiting;
        private int _pvcValue;

        public BaseModel(string path)
        {
            SourceFilePath = path;
        }

        public string SourceFilePath
        {
            get => _sourceFilePath;
            // SourceFileName is computed from the path, so its change is raised here along with
            // the path's own.
            set { _sourceFilePath = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(SourceFileName)); }
        }

        public string SourceFileName => Path.GetFileName(SourceFilePath);

        /// <summary>
        /// Despite the name, this is only the file name without its extension, e.g. "C:\a\b.png"
        /// gives "b".
        /// </summary>
        public string SourceFilePathWithoutExtension => Path.GetFileNameWithoutExtension(SourceFilePath);

        public string SourceFileExtension => Path.GetExtension(SourceFilePath);

        public string SourceFilePathFolder => Path.GetDirectoryName(SourceFilePath);

        public string SaveFilePath
        {
            get => _saveFilePath;
            set { _saveFilePath = value; RaisePropertyChanged(); }
        }

        public TaskState TaskState
        {
            get => _taskState;
            set { _taskState = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 进度 (0-100)
        /// </summary>
        public int PvcValue
        {
            get => _pvcValue;
            set { _pvcValue = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 开始执行
        /// </summary>
        public void Set_PvcValue()
        {
            // Progress moves in two fixed steps only: 50 when the work starts and 100 when it
            // ends.
            PvcValue = 50;
        }

        /// <summary>
        /// 执行结束
        /// </summary>
        public void Set_PvcCompleteState()
        {
            PvcValue = 100;
        }
    }
}
