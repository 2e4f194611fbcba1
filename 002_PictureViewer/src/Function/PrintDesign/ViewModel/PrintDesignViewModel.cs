/*
 * Backs a print-design screen by keeping an ordered list of picture items, each with a 1-based
 * Index and its own DesignControl, and showing the selected item's control in the design area.
 * Printer, paper, orientation and grayscale choices are read from and written back to the app's
 * LocalStore. Changing paper or orientation recomputes the design-area size and pushes the new
 * canvas size or paper to every item. View commands add, remove and step through items, and
 * rotate, fit or fill the selected image. The constructor wires the commands, then restores
 * settings through InitUi, then fills the ID-photo size list.
 */
using PictureViewer.Function.PrintDesign.Helper;
using PictureViewer.Function.PrintDesign.Model;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using AsyncRelayCommand = CommunityToolkit.Mvvm.Input.AsyncRelayCommand;
using Torlavex.UI.Mvvm;
using PictureViewer.Controls.TransformLayout;
using Microsoft.Win32;
using System.Threading.Tasks;
using static Torlavex.Common.TorlavexDev;
using System.Reflection;
using PictureViewer.PrintManager.Helpers;
using Window = System.Windows.Window;
using Torlavex.AppBase;
using Application = System.Windows.Application;
using Path = System.IO.Path;

namespace PictureViewer.Function.PrintDesign.ViewModel
{
    public class PrintDesignViewModel : UIVm
    {
        public PrintDesignViewModel()
        {
            PrinterListDropDownOpenedCommand = new RelayCommand(PrinterListDropDownOpened);
            PrinterListSelectionChangedCommand = new RelayCommand(PrinterListSelectionChanged);
            PaperListSelectionChangedCommand = new RelayCommand(PaperListSelectionChanged);
            ClearPictureListCommand = new RelayCommand(ClearPictureList);
            AddPictureCommand = new AsyncRelayCommand(AddPicture);
            FirstPictureCommand = new RelayCommand(FirstPicture);
            PreviousPictureCommand = new RelayCommand(PreviousPicture);
            UpNextPictureCommand = new RelayCommand(UpNextPicture);
            LastPictureCommand = new RelayCommand(LastPicture);
            RemoveItemCommand = new RelayCommand<object>(RemoveItem);
            ImageAdaptBorderCommand = new RelayCommand<string>(ImageAdaptBorder); // 适合边框
            ImageFillPaperCommand = new RelayCommand<string>(ImageFillPaper); // 填满纸张
            ResetImageAngleCommand = new RelayCommand(ResetImageAngle);
            ImageTurnLeftCommand = new RelayCommand(ImageTurnLeft);
            ImageTurnRightCommand = new RelayCommand(ImageTurnRight);
            LayoutStyleChangedCommand = new RelayCommand(LayoutStyleChanged);
            IdPhotoStyleListSelectChangedCommand = new RelayCommand(IdPhotoStyleListSelectChanged);
            PrintCommand = new RelayCommand(Print);

            InitUi();

            InitIdPhotoStyle();
        }

        /// <summary>
        /// Items stay in display order with Index equal to position + 1; next/previous navigation
        /// looks items up by Index, so adding and removing both keep that numbering contiguous.
        /// </summary>
        public ObservableCollection<PrintDesignModel> PrintList { get; } = new ObservableCollection<PrintDesignModel>();
        public ObservableCollection<IdPhotoStyleModel> IdPhotoStyleList { get; } = new ObservableCollection<IdPhotoStyleModel>();

        #region 处理Printdesigin对象

        private PrintDesignModel _currentPrintItem;

        public PrintDesignModel CurrentPrintItem
        {
            get { return _currentPrintItem; }
            // Selecting an item also swaps the design area to that item's DesignControl; assigning
            // null empties the design area, so the view always shows the current item's control or
            // nothing.
            set
            {
                _currentPrintItem = value;
                OnPropertyChanged("CurrentPrintItem");
                if (CurrentPrintItem is null)
                {
                    DesignAreContent = null;
                    return;
                }
                DesignAreContent = CurrentPrintItem.DesignControl;
            }
        }

        private IdPhotoStyleModel currentIdPhotoStyle;

        public IdPhotoStyleModel CurrentIdPhotoStyle
        {
            get { return currentIdPhotoStyle; }
            set
            {
                currentIdPhotoStyle = value;
                OnPropertyChanged("CurrentIdPhotoStyle");
            }
        }

        #region 画面设计区域宽度、高度
        private int designAreaWidth;
        public int DesignAreaWidth
        {
            get { return designAreaWidth; }
            set
            {
                designAreaWidth = value;
                OnPropertyChanged("DesignAreaWidth");
            }
        }
        private int designAreaHeight;
        public int DesignAreaHeight
        {
            get { return designAreaHeight; }
            set
            {
                designAreaHeight = value;
                OnPropertyChanged("DesignAreaHeight");
            }
        }
        /// <summary>
        /// Callers don't wait for this async void method: it returns to them at its first await and
        /// resumes later on the UI context. The longer paper side maps to 600 units and the shorter
        /// side is scaled by the paper's aspect ratio; with a null paper the area stays 600 by 600
        /// and items are still resized.
        /// </summary>
        private async void UpdateDesignAreaSize(PaperSize paperSize, bool isLandScape)
        {
            DesignAreaWidth = 600;
            DesignAreaHeight = 600;
            if (paperSize is null) return;
            // Example: a paper of 827 by 1169 gives max 1169 and lilv about 0.7074, so landscape
            // yields 600 by 424 and portrait yields 424 by 600.
            int max = Math.Max(paperSize.Width, paperSize.Height);
            double lilv = (Math.Min(paperSize.Width, paperSize.Height) * 1.0) / max;
            if (isLandScape)
            {
                DesignAreaHeight = (int)(DesignAreaWidth * lilv);
            }
            else
            {
                // Portrait keeps the 600 height and narrows the width; the field and the property
                // hold the same value at this point.
                DesignAreaWidth = (int)(designAreaHeight * lilv);
            }
            // 尺寸有变化，需要更新printlist 中的所有item 尺寸
            var selectedItem = CurrentPrintItem;
            // Each item gets the new canvas size and is made current in turn, so its control is
            // put in the design area and awaited until rendered before the next one; this
            // overwrites the selection, which is saved first.
            foreach (var item in PrintList)
            {
                item.CanvasSize = new Size(DesignAreaWidth, DesignAreaHeight);
                CurrentPrintItem = item;
                await UiHelper.WaitForRenderAsync(CurrentPrintItem.DesignControl as System.Windows.FrameworkElement);
            }
            // The saved selection is put back once every item has been rendered at the new size;
            // with no prior selection the last item of the loop stays current.
            if (selectedItem != null)
            {
                CurrentPrintItem = selectedItem;
            }
            if (CurrentPrintItem != null)
            {
                DesignAreContent = CurrentPrintItem.DesignControl;
            }
        }

        #endregion

        private UIElement designAreContent;

        public UIElement DesignAreContent
        {
            get { return designAreContent; }
            set
            {
                designAreContent = value;
                OnPropertyChanged("DesignAreContent");

            }
        }

        // 画面上当前被选中的图片
        private TransformLayout currentSelectedImage;
        private bool isImageKeepRatio = false;

        public TransformLayout CurrentSelectedImage
        {
            get { return currentSelectedImage; }
            set
            {
                currentSelectedImage = value;
                OnPropertyChanged("CurrentSelectedImage");
            }
        }

        /// <summary>
        /// Pass-through to the selected image's Width: reads give 0 and writes are dropped without
        /// notification while no image is selected.
        /// </summary>
        public double CurrentImageWidth
        {
            get
            {
                if (CurrentSelectedImage != null)
                {
                    return CurrentSelectedImage.Width;
                }
                return 0;
            }
            set
            {
                if (CurrentSelectedImage != null)
                {
                    CurrentSelectedImage.Width = value;
                    OnPropertyChanged("CurrentImageWidth");
                }
            }
        }

        /// <summary>
        /// Same pass-through as CurrentImageWidth, applied to the selected image's Height.
        /// </summary>
        public double CurrentImageHeight
        {
            get
            {
                if (CurrentSelectedImage != null)
                {
                    return CurrentSelectedImage.Height;
                }
                return 0;
            }
            set
            {
                if (CurrentSelectedImage != null)
                {
                    CurrentSelectedImage.Height = value;
                    OnPropertyChanged("CurrentImageHeight");
                }
            }
        }

        public bool IsImageKeepRatio
        {
            get { return isImageKeepRatio; }
            set
            {
                isImageKeepRatio = value;
                OnPropertyChanged("IsImageKeepRatio");
            }
        }

        #endregion

        #region 处理身份证和证件照


        // 身份证照片款式改变
        private void IdPhotoStyleListSelectChanged()
        {
            // The DesignAreContent setter raises its notification without comparing values, so
            // re-assigning the same control notifies the view again after the style choice
            // changes.
            if (CurrentPrintItem != null)
            {
                DesignAreContent = CurrentPrintItem.DesignControl;
            }
        }

        /// <summary>
        /// Sizes are in millimetres, height then width. Order matters: new items take the first
        /// entry as their style, so the 35 by 25 size is the default, and its SizeTag reads
        /// "25*35mm".
        /// </summary>
        private void InitIdPhotoStyle()
        {
            IdPhotoStyleList.Add(new IdPhotoStyleModel { SizeName = "一寸", Height = 35, Width = 25 });
            IdPhotoStyleList.Add(new IdPhotoStyleModel { SizeName = "小一寸", Height = 32, Width = 22 });
            IdPhotoStyleList.Add(new IdPhotoStyleModel { SizeName = "大一寸", Height = 48, Width = 33 });
            IdPhotoStyleList.Add(new IdPhotoStyleModel { SizeName = "二寸", Height = 49, Width = 35 });
            IdPhotoStyleList.Add(new IdPhotoStyleModel { SizeName = "小二寸", Height = 45, Width = 33 });
            IdPhotoStyleList.Add(new IdPhotoStyleModel { SizeName = "驾照照片", Height = 32, Width = 22 });
        }

        public ICommand IdPhotoStyleListSelectChangedCommand { get; set; }

        #endregion

        public ICommand LayoutStyleChangedCommand { get; set; }


        #region 布局方式更改

        // 布局变化
        private void LayoutStyleChanged()
        {
            // On a layout change the selected image is cleared and the current item's control is
            // re-assigned to the design area, which notifies the view again.
            if (CurrentPrintItem != null)
            {
                CurrentSelectedImage = null;
                DesignAreContent = CurrentPrintItem.DesignControl;
            }
        }


        #endregion

        #region 打印

        private void Print()
        {
        }

        public ICommand PrintCommand
        {
            get; set;
        }

        #endregion

        #region 图片操作命令
        //右翻
        private void ImageTurnRight()
        {
            if (CurrentSelectedImage != null)
            {
                // Example: an angle of 270 turned right gives 360 % 360 = 0, so right turns cycle
                // through 0, 90, 180 and 270.
                var ang = (CurrentSelectedImage.Angle + 90) % 360;
                CurrentSelectedImage.Angle = (int)ang;
            }
        }
        //左翻
        private void ImageTurnLeft()
        {
            if (CurrentSelectedImage != null)
            {
                // C# % keeps the sign of the left operand, so left turns from 0 give -90, -180,
                // -270 and then 0, not the positive equivalents.
                var ang = (CurrentSelectedImage.Angle - 90) % 360;
                CurrentSelectedImage.Angle = (int)ang;
            }
        }
        // 重置
        private void ResetImageAngle()
        {
            if (CurrentSelectedImage != null)
            {
                CurrentSelectedImage.Angle = 0;
            }
        }
        //填满纸张
        private void ImageFillPaper(string parameter)
        {
            // Any non-empty command parameter turns on smart rotation; a null or empty one leaves
            // it off.
            bool isSmartRotate = false;
            if (!string.IsNullOrEmpty(parameter))
            {
                isSmartRotate = true;
            }
            if (CurrentSelectedImage != null)
            {
                DesignImageHelper.FillPaperSmart(CurrentSelectedImage, isSmartRotate);
            }
        }

        //适合边框
        private void ImageAdaptBorder(string parameter)
        {
            // Same parameter rule as ImageFillPaper: any non-empty string turns on smart rotation.
            bool isSmartRotate = false;
            if (!string.IsNullOrEmpty(parameter))
            {
                isSmartRotate = true;
            }

            if (CurrentSelectedImage != null)
            {
                DesignImageHelper.AdaptBorderSmart(CurrentSelectedImage, isSmartRotate);
            }
        }

        public ICommand ImageFillPaperCommand {
            get; set;
        }

        public ICommand ImageAdaptBorderCommand {
            get; set;
        }
         

        public ICommand ResetImageAngleCommand {
            get; set;
        }

        public ICommand ImageTurnLeftCommand {
            get; set;
        }

        public ICommand ImageTurnRightCommand {
            get; set;
        }




        public ICommand ClearPictureListCommand { get; set; }

        public ICommand AddPictureCommand
        {
            get; set;
        }

        public ICommand FirstPictureCommand { get; set; }
        public ICommand PreviousPictureCommand { get; set; }
        public ICommand UpNextPictureCommand { get; set; }

        public ICommand LastPictureCommand { get; set; }

        public ICommand RemoveItemCommand { get; set; }

        #endregion


        #region design_method

        private void RemoveItem(object para) {
            var item = para as PrintDesignModel;
            if (item is null) {
                return;
            }
            // Both indexes are read before removal and renumbering. With no selection currentIndex
            // is 0, which never equals a removed Index of 1 or more, so the selection is left
            // alone.
            int removedIndex = item.Index;
            int currentIndex = CurrentPrintItem != null ? CurrentPrintItem.Index : 0;
            if (item == null) return; // 没有选择的话，不删除，也不进行下一步
            if (item != null && PrintList.Contains(item)) {
                PrintList.Remove(item);
                // Renumbering after removal keeps Index equal to position + 1 for the surviving
                // items.
                for (int i = 0; i < PrintList.Count; i++) {
                    PrintList[i].Index = i + 1;
                }
                // 当前选中项的删除，要选择后一项为选中项，最后一项除外
                if (currentIndex != removedIndex) {
                    return;
                }
                if (PrintList.Count == 0) {
                    CurrentPrintItem = null;
                    return;
                }
                // Removing the first selected item selects the new first item, the one that
                // followed it.
                if (currentIndex == 1) {
                    CurrentPrintItem = PrintList[currentIndex - 1];
                    return;
                }
                // Example with five items and item 3 selected and removed: four remain, 3 < 4, so
                // PrintList[2] is chosen, the old fourth item now numbered 3. Removing item 5 of
                // five gives 5 >= 4 and selects the new last item.
                if (removedIndex >= PrintList.Count) {
                    CurrentPrintItem = PrintList.LastOrDefault();
                } else {
                    CurrentPrintItem = PrintList[removedIndex - 1];
                }
            }
        }

        private void LastPicture() {
            if (PrintList == null || PrintList.Count == 0) return;
            CurrentPrintItem = PrintList?.Last();
        }

        private void UpNextPicture() {
            if (CurrentPrintItem == null) return;
            var index = CurrentPrintItem.Index;
            // At the last Index there is no next item, so the selection stays where it is.
            if (index >= PrintList.Count) {
                return;
            }
            CurrentPrintItem = PrintList?.Where(e => e.Index == index + 1).FirstOrDefault();
        }

        private void PreviousPicture() {
            if (CurrentPrintItem == null) return;
            var index = CurrentPrintItem.Index;
            // Index 1 is the first item, so there is nothing before it.
            if (index <= 1) {
                return;
            }
            CurrentPrintItem = PrintList?.Where(e => e.Index == index - 1).FirstOrDefault();
        }

        private void FirstPicture() {
            if (PrintList == null || PrintList.Count == 0) return;
            CurrentPrintItem = PrintList?.First();
        }

        private async Task AddPicture() {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = LanguageHelper.GetValue("SelectPicture");
            // Each entry of SetAssoicateService.extension gets a leading asterisk and the entries
            // are joined with semicolons into one filter pattern.
            ofd.Filter = "Image File|*" + string.Join(";*", SetAssoicateService.extension);
            ofd.FilterIndex = 1;
            ofd.Multiselect=true;
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == true)
            {
                // Each chosen file becomes a new item that is selected and awaited until rendered
                // before the next file is added, so every new control is shown once in the design
                // area.
                foreach (var path in ofd.FileNames) {
                    AddImagesToPrintList(path, PrintList);
                    CurrentPrintItem = PrintList.Last();
                    await UiHelper.WaitForRenderAsync(CurrentPrintItem.DesignControl as System.Windows.FrameworkElement);
                }
            }
        }

        public void AddImagesToPrintList(string fileName, ObservableCollection<PrintDesignModel> printList) {
            var imageSource = PictureViewer.Helper.ImageSourceHelper.GetImageSourceFromPath(fileName);

            PrintDesignModel printItem = new PrintDesignModel();
            printItem.ImageSourceList.Clear();
            printItem.ImageSourceList.Add(imageSource);
            // Index is taken as Count + 1 before the Add, which keeps the 1-based numbering
            // contiguous. The item gets the current canvas size, selected paper and first ID-photo
            // style before UpdateDesignControl runs and before it joins the list.
            printItem.Index = printList.Count + 1;
            printItem.CanvasSize = new Size(DesignAreaWidth, DesignAreaHeight);
            printItem.PaperSize = SelectedPaperSize;
            printItem.IdPhotoStyle = IdPhotoStyleList.FirstOrDefault();
            printItem.UpdateDesignControl();
            printList.Add(printItem);
        }

        /// <summary>
        /// PaperSize dimensions are in hundredths of an inch; multiplying by 96 / 100 turns them
        /// into 96-per-inch units with integer division. Example: 827 by 1169 gives 793 by 1122,
        /// and orientation then decides which side is the width.
        /// </summary>
        private Size PaperSizeToDesignSize(PaperSize paperSize, bool isLandScape)
        {
            Size result = new Size();
            int width = paperSize.Width * 96 / 100;
            int height = paperSize.Height * 96 / 100;
            result.Width = isLandScape ? Math.Max(width, height) : Math.Min(width, height);
            result.Height = isLandScape ? Math.Min(width, height) : Math.Max(width, height);
            return result;
        }

        private void ClearPictureList()
        {
            // The selection is cleared along with the list, which also empties the design area.
            PrintList.Clear();
            CurrentPrintItem = null;
        }


        #endregion

        #region desin_logic

        private ObservableCollection<string> printercollection = new ObservableCollection<string>();

        // 纸张类型集合
        public ObservableCollection<PaperSize> PaperSizeCollection { get; } = new ObservableCollection<PaperSize>();

        private void InitUi() {
            InitPrinterCollectionAndPaperSize();

            bool savedGrayscaleMode;
            // Grayscale mode and orientation are restored from LocalStore through their setters,
            // which write the values back to the store; the IsLandScape setter also resizes the
            // design area.
            StoreEx.TryGet<bool>(AppManager.Current.DataManager.LocalStore, "IsGrayscaleMode", out savedGrayscaleMode);
            IsGrayscaleMode = savedGrayscaleMode;

            bool savedLandScape;
            StoreEx.TryGet<bool>(AppManager.Current.DataManager.LocalStore, "IsLandScape", out savedLandScape);
            IsLandScape = savedLandScape;
            // By this point the printer and paper have been restored, so the design area is sized
            // to the restored paper and orientation.
            UpdateDesignAreaSize(SelectedPaperSize, IsLandScape);

            if (PrintList.Count > 0) {
                CurrentPrintItem = PrintList.First();
            }
        }

        /// <summary>
        /// 下拉菜单打开命令
        /// </summary>
        public ICommand PrinterListDropDownOpenedCommand { get; set; }

        /// <summary>
        /// 打印机列表选择改变命令
        /// </summary>
        public ICommand PrinterListSelectionChangedCommand { get; set; }
        /// <summary>
        /// 选择纸张大小命令
        /// </summary>
        public ICommand PaperListSelectionChangedCommand { get; set; }


        /// <summary>
        /// 打印机列表
        /// </summary>
        public ObservableCollection<string> PrinterCollection
        {
            get { return printercollection; }
            set
            {
                printercollection = value;
                OnPropertyChanged("PrinterCollection");
            }
        }

        private string _selectedPrinter;

        /// <summary>
        /// 选中打印机
        /// </summary>
        public string SelectedPrinter
        {
            get { return _selectedPrinter; }

            set
            {
                _selectedPrinter = value;
                OnPropertyChanged("SelectedPrinter");
            }
        }

        private PaperSize _selectedPaperSize;

        /// <summary>
        /// 选中下拉的打印机纸张类型
        /// </summary>
        public PaperSize SelectedPaperSize {
            get {
                return _selectedPaperSize;
            }

            set {
                _selectedPaperSize = value;

                OnPropertyChanged("SelectedPaperSize");
            }
        }

        private bool isLandScape;

        public bool IsLandScape {
            get {
                return isLandScape;
            }
            set {
                isLandScape = value;
                OnPropertyChanged("IsLandScape");
                // Every orientation change is persisted immediately and resizes the design area
                // and all items.
                StoreEx.TrySet<bool>(AppManager.Current.DataManager.LocalStore, "IsLandScape", isLandScape);
                UpdateDesignAreaSize(SelectedPaperSize, IsLandScape);
            }
        }

        private bool isGrayscaleMode;

        public bool IsGrayscaleMode {
            get {
                return isGrayscaleMode;
            }
            set {
                isGrayscaleMode = value;
                OnPropertyChanged("IsGrayscaleMode");
                // Grayscale mode is only stored and persisted here; no other code shown in this
                // class reads it.
                StoreEx.TrySet<bool>(AppManager.Current.DataManager.LocalStore, "IsGrayscaleMode", isGrayscaleMode);
            }
        }

        // 初始打印机和纸张集合
        private void InitPrinterCollectionAndPaperSize() {
            // 填充打印机集合
            RefreshPrinterCollection();

            string savedPrinter;
            StoreEx.TryGet<string>(AppManager.Current.DataManager.LocalStore, "SelectedPrinter", out savedPrinter);
            string defaultPrinter = new PrintDocument().PrinterSettings.PrinterName;
            // Printer choice order: the saved printer if it is still installed, else the system
            // default printer name, else the first installed printer, which is null when none are
            // found.
            if (!string.IsNullOrEmpty(savedPrinter) && PrinterCollection.Contains(savedPrinter)) {
                SelectedPrinter = savedPrinter;
            } else if (!string.IsNullOrEmpty(defaultPrinter)) {
                SelectedPrinter = defaultPrinter;
            } else {
                SelectedPrinter = PrinterCollection.FirstOrDefault();
            }
            // 填充纸张集合
            RefreshPaperSize();
            SelectDefaultPaper();
        }

        // 选择最佳纸张,如果上次选择的纸张有就选择
        private void SelectDefaultPaper() {
            PaperSize paperSize;
            StoreEx.TryGet<PaperSize>(AppManager.Current.DataManager.LocalStore, "SelectedPaperSize", out paperSize);
            // A stored paper is matched by PaperName against the current printer's papers, so a
            // saved choice survives a printer change only if the new printer offers a paper with
            // the same name; otherwise the first paper is used, or null when the list is empty.
            if (paperSize != null && PaperSizeCollection.Any(e => e.PaperName.Equals(paperSize.PaperName))) {
                SelectedPaperSize = PaperSizeCollection.Where(e => e.PaperName.Equals(paperSize.PaperName)).FirstOrDefault();
            } else {
                SelectedPaperSize = PaperSizeCollection.FirstOrDefault();
            }
        }
        // 纸张更改后
        private void PaperListSelectionChanged() {
            // The chosen paper is persisted, given to every existing item, and then the design
            // area and all item canvases are resized to match it.
            StoreEx.TrySet<PaperSize>(AppManager.Current.DataManager.LocalStore, "SelectedPaperSize", SelectedPaperSize);
            foreach (var item in PrintList) {
                item.PaperSize = SelectedPaperSize;
            }
            UpdateDesignAreaSize(SelectedPaperSize, IsLandScape);
        }

        // 打印机列表更改后
        private void PrinterListSelectionChanged() {
            // The printer name is written straight to LocalStore, then the paper list is reloaded
            // for that printer and a paper is chosen again.
            AppManager.Current.DataManager.LocalStore.Set<string>("SelectedPrinter", SelectedPrinter);

            RefreshPaperSize();
            SelectDefaultPaper();
        }

        // 打印机列表下拉菜单打开
        private void PrinterListDropDownOpened() {
        }

        // 刷新打印机
        private void RefreshPrinterCollection() {
            // Any failure while listing printers is logged at Info level with this class's name;
            // the collection is cleared first, so it may end up empty or partly filled.
            try {
                var printerList = PrinterSettings.InstalledPrinters;
                PrinterCollection.Clear();
                foreach (string printer in printerList) {
                    PrinterCollection.Add(printer);
                }
            }
            catch (Exception ex) {
                Logger.Info(ex.Message, MethodBase.GetCurrentMethod().DeclaringType.Name);
            }
        }

        // 刷新纸张尺寸
        private void RefreshPaperSize() {
            // The paper list is cleared before the printer check, so an invalid or null printer
            // name leaves it empty.
            PaperSizeCollection.Clear();
            var printDocment = new PrintDocument();
            printDocment.PrinterSettings.PrinterName = this.SelectedPrinter;
            if (!printDocment.PrinterSettings.IsValid) {
                return;
            }
            foreach (var paperSize in printDocment.PrinterSettings.PaperSizes) {
                PaperSizeCollection.Add((PaperSize)paperSize);
            }
        }

        /// <summary>
        /// Builds five items numbered 1 to 5 from fixed local picture files, setting them up the
        /// same way AddImagesToPrintList does, and selects and awaits the rendering of each in
        /// turn.
        /// </summary>
        private async Task FakeData()
        {
            for (int i = 1; i < 6; i++)
            {
                PrintDesignModel printItem = new PrintDesignModel();
                printItem.Index = i;
                printItem.ImageSourceList.Add(new System.Windows.Media.Imaging.BitmapImage(new Uri($@"C:\Users\sampleuser\Pictures\t00{i}.jpg", UriKind.Absolute)));
                //继承原集合中的界面元素
                printItem.CanvasSize = new Size(DesignAreaWidth, DesignAreaHeight);
                printItem.PaperSize = SelectedPaperSize;
                printItem.IdPhotoStyle = IdPhotoStyleList.FirstOrDefault();
                printItem.UpdateDesignControl();
                PrintList.Add(printItem);
                CurrentPrintItem = printItem;
                await UiHelper.WaitForRenderAsync(CurrentPrintItem.DesignControl as System.Windows.FrameworkElement);
            }
        }
        #endregion
    }
}
