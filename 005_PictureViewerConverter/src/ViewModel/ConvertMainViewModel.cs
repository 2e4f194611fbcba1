/*
 * Builds the converter window's list of conversion tools and sends files to whichever tool is
 * selected. The constructor fills ConvertTypeModels with eleven entries. Each entry pairs a
 * localized caption, a ConvertTypeEnum value, unchecked and checked icon URIs and a freshly
 * created view control. The constructor then selects the entry that matches the requested type
 * and, when a path is given, passes that file to the selected control's view model through
 * IConvertBaseViewModel. After the window fires LoadedCommand, files dropped on it take the same
 * route. Two more commands open the account window or the login, and the VIP page, each sending an
 * analytics event first.
 */
using ImageMagick;
using Microsoft.Win32;
using Torlavex.AppBase;
using Torlavex.Models;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Models;
using PictureViewer.Converter.View;
using PictureViewer.Tool;
using PictureViewer.Analysis;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using PictureViewer.Converter.Interface;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using PictureViewer.Tool.Help;

namespace PictureViewer.Converter.ViewModel
{
    public class ConvertMainViewModel : ViewModelBase
    {
        private ConvertTypeModel _selectConvertTypeModel;

        /// <summary>
        /// Entries appear in the order of the Add calls in the constructor, and no code here adds
        /// or removes entries later.
        /// </summary>
        public ObservableCollection<ConvertTypeModel> ConvertTypeModels { get; set; } = new ObservableCollection<ConvertTypeModel>();

        /// <summary>
        /// An empty path adds no file. The default type selects the format-conversion entry, which
        /// is the first one added.
        /// </summary>
        public ConvertMainViewModel(string path = "", ConvertTypeEnum typeEnum = ConvertTypeEnum.FormatConversion)
        {
            // Each control is created once, here, and stays stored on its entry. Its DataContext
            // is the view model that later receives the constructor's path and any dropped files.
            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("FormatConvert"),
                ConvertType = ConvertTypeEnum.FormatConversion,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_改格式@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_改格式_选中@2x.png",
                ConvertControl = new FormatConversion()
            });
            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("ToPDF"),
                ConvertType = ConvertTypeEnum.ToPdf,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_转PDF@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_转PDF_选中@2x.png",
                ConvertControl = new ToPdfControl()
            });
            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("Compression"),
                ConvertType = ConvertTypeEnum.Compress,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_图片压缩@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_图片压缩_选中@2x.png",
                ConvertControl = new CompressControl()
            });
            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("Resize"),
                ConvertType = ConvertTypeEnum.Resize,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_改尺寸@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_改尺寸_选中@2x.png",
                ConvertControl = new ResizeControl()
            });
            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("Rename"),
                ConvertType = ConvertTypeEnum.Rename,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_重命名@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_重命名_选中@2x.png",
                ConvertControl = new RenameControl()
            });
            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("Rotation"),
                ConvertType = ConvertTypeEnum.Rotate,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_逆时针旋转@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_向左-选中@2x.png",
                ConvertControl = new RotateControl()
            });
            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("Watermark"),
                ConvertType = ConvertTypeEnum.Watermark,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_水印@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_水印_选中@2x.png",
                ConvertControl = new WatermarkControl()
            });

            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("CADToImage"),
                ConvertType = ConvertTypeEnum.Cad2Image,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_CAD转图片@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_CAD转图片_选中@2x.png",
                ConvertControl = new Cad2ImageControl()
            });
            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("ToCAD"),
                ConvertType = ConvertTypeEnum.ToCad,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_转CAD@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_转CAD_选中@2x.png",
                ConvertControl = new ToCadControl()
            });
            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("ToWORD"),
                ConvertType = ConvertTypeEnum.ToWord,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_转为Word@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_转为Word_选中@2x.png",
                ConvertControl = new ToWordControl()
            });
            this.ConvertTypeModels.Add(new ConvertTypeModel()
            {
                ConvertTyepDesc = LanguageHelper.GetValue("Translate"),
                ConvertType = ConvertTypeEnum.Translate,
                TypeImagePathUncheck = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_翻译@2x.png",
                TypeImagePath = "pack://application:,,,/PictureViewer.Converter;component/Resource/Img/ic_翻译_选中@2x.png",
                ConvertControl = new TranslateControl()
            });

            // The match is on ConvertType alone. Assigning through the property runs its setter,
            // so an analytics event is sent during construction.
            SelectConvertTypeModel = ConvertTypeModels.FirstOrDefault(x => x.ConvertType == typeEnum);
            // The selected control's DataContext is cast with "as" to IConvertBaseViewModel, so
            // the path reaches a tool only if its view model implements that interface.
            if (!string.IsNullOrEmpty(path))
            {
                (SelectConvertTypeModel.ConvertControl.DataContext as IConvertBaseViewModel).AddFile(path);
            }
            this.OpenVipCommand = new RelayCommand(OpenVip);
            this.OpenUserInfoCommand = new RelayCommand(this.OpenUserInfo);
            // The command parameter is the window itself, and drag-and-drop handling is registered
            // only once this command has run.
            LoadedCommand = new RelayCommand<ConvertMainWindow>(Loaded);
        }

        /// <summary>
        /// Passes the window and ConvertDropDownFile to DropDownFileIgnoreAdminHelper, which later
        /// calls ConvertDropDownFile with the dropped paths in DropDownEventArgs.Files.
        /// </summary>
        private void Loaded(ConvertMainWindow window)
        {
            new DropDownFileIgnoreAdminHelper<ConvertMainWindow>(window).AddDropDownFileHandler(window, ConvertDropDownFile);
        }

        /// <summary>
        /// Dropped files go to the tool selected at the moment of the drop, not the one chosen at
        /// startup.
        /// </summary>
        private void ConvertDropDownFile(object sender, DropDownEventArgs e)
        {
            var vm = SelectConvertTypeModel?.ConvertControl?.DataContext as IConvertBaseViewModel;
            // Each path is handed over one at a time, so filtering such as the File.Exists test is
            // left to the tool's AddFile(path).
            foreach (var filePath in e.Files)
            {
                vm.AddFile(filePath);
            }
        }

        /// <summary>
        /// This is async void because RelayCommand takes a plain Action. The login is awaited with
        /// the application's main window passed in.
        /// </summary>
        private async void OpenUserInfo()
        {
            if (AppManager.Current.Account.IsLogin)
            {
                // The logged-in and logged-out branches send different analytics events, both with
                // the same screen label.
                AnalysisReportHelper.Report_OpenUserInfo($"转换界面");
                AppManager.Current.Account.ShowUserWindow();
            }
            else
            {
                AnalysisReportHelper.Report_ClickLogin($"转换界面");
                await AppManager.Current.Account.LoginAsync(Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Sends the event first, then invokes Main.OpenIntegralAction. If that action is null, the
        /// report is the only effect.
        /// </summary>
        private void OpenVip()
        {
            AnalysisReportHelper.Report_OpenVipPage($"转换界面-界面点击", "");
            Main.OpenIntegralAction?.Invoke("VIP", $"转换界面主动打开");
        }

        /// <summary>
        /// Each assignment raises the change and then reports the new entry's caption, including
        /// the first assignment made by the constructor.
        /// </summary>
        public ConvertTypeModel SelectConvertTypeModel
        {
            get { return _selectConvertTypeModel; }
            set
            {
                _selectConvertTypeModel = value;
                this.RaisePropertyChanged(nameof(SelectConvertTypeModel));

                AnalysisReportHelper.Report_SecMenuConvertTypeClick(value.ConvertTyepDesc);
            }
        }

        public RelayCommand OpenVipCommand
        {
            get; set;
        }

        public RelayCommand OpenUserInfoCommand
        {
            get; set;
        }
        /// <summary>
        /// Assigned once in the constructor, and the private setter keeps the view from replacing
        /// it.
        /// </summary>
        public ICommand LoadedCommand { get; private set; }
    }
}
