/*
 * Backs a print-preview window for a CAD drawing: it keeps a picture box sized to the chosen
 * paper's aspect ratio, lets the user pan by dragging and zoom around the cursor with the wheel,
 * and prints whatever the preview shows, stretched to the page. cADEditor is assigned from
 * outside, and OnLoad stores the picture box. The mouse, paint, print and black-and-white paths
 * all read both, so the editor must be set before OnLoad. Paper and printer lists are read once in
 * the constructor. CalculatePictureBoxSize re-fits the box whenever size, paper or orientation
 * changes.
 */
using CADImport;
using CADImport.CADImportControls;
using Torlavex.UI.Mvvm;
using PictureViewer.Extensions;
using PictureViewer.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Forms;
using Graphics = System.Drawing.Graphics;
using UIVm = Torlavex.UI.Mvvm.UIVm;
using WinVisibility = System.Windows.Visibility;
using System.Drawing.Drawing2D;
using System.Windows.Media.Animation;
using Visibility = System.Windows.Visibility;
using Point = System.Drawing.Point;

namespace PictureViewer.ViewModels
{
    /// <summary>
    /// Print-preview view model; the setter for IsPureBlackPrint and the mouse handlers use
    /// cADEditor and cADPictureBox, so cADEditor must be assigned and OnLoad must have run first.
    /// </summary>
    public class CADPrintWindowVM : UIVm
    {
        /// <summary>
        /// Assigned by the caller before the window loads; OnLoad skips the editor colour setup and
        /// event hookup while it is null.
        /// </summary>
        public CADEditorControl cADEditor;

        /// <summary>
        /// Set by OnLoad from the command parameter; every handler and CalculatePictureBoxSize act
        /// on this control.
        /// </summary>
        private CADPictureBox cADPictureBox;
        /// <summary>
        /// True between MouseDown and MouseUp; MouseMove pans only while it is set.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Last mouse position seen during a drag, so each move applies only the offset since the
        /// previous event.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// 横屏
        /// </summary>
        private bool _Landscape;
        /// <summary>
        /// 全图模式
        /// </summary>
        private bool _IsFullFigureMode;
        /// <summary>
        /// CAD打印是否只用黑白打印
        /// </summary>
        private bool _IsPureBlackPrint;
        /// <summary>
        /// 预览按钮提示
        /// </summary>
        private bool _IsShowPrintTip = true;
        /// <summary>
        /// 垂直偏移量
        /// </summary>
        private double _PrintTipVerticalOffset;
        /// <summary>
        /// 选择的打印机
        /// </summary>
        private string _SelectPrinter;
        /// <summary>
        /// 选择的纸张大小
        /// </summary>
        private PaperSize _SelectPaperSize;
        /// <summary>
        /// 打印数量
        /// </summary>
        private short _PrintCount;
        /// <summary>
        /// 单例对象
        /// </summary>
        public static CADPrintWindowVM Current => _current.Value;

        /// <summary>
        /// 横屏
        /// </summary>
        public bool Landscape
        {
            get => _Landscape;
            set
            {
                // The resize runs before SetValue because _Landscape still holds the old
                // orientation, so the new value is passed explicitly.
                if (_Landscape != value)
                {
                    CalculatePictureBoxSize(value);
                }
                SetValue(ref _Landscape, value);
            }
        }

        /// <summary>
        /// 全图模式
        /// </summary>
        public bool IsFullFigureMode
        {
            get => _IsFullFigureMode;
            set
            {
                SetValue(ref _IsFullFigureMode, value);
            }
        }

        /// <summary>
        /// 只用黑白预览
        /// </summary>
        public bool IsPureBlackPrint
        {
            get => _IsPureBlackPrint;
            set
            {
                SetValue(ref _IsPureBlackPrint, value);
                // Bicolor mode renders the drawing in two colours; the box is invalidated so the
                // preview repaints in the new mode at once.
                cADEditor.Image.Painter.Settings.DrawMode = value ? CADDrawMode.Bicolor : CADDrawMode.Standard;
                cADPictureBox.Invalidate();
            }
        }

        /// <summary>
        /// 预览按钮提示
        /// </summary>
        public bool IsShowPrintTip
        {
            get => _IsShowPrintTip;
            set
            {
                SetValue(ref _IsShowPrintTip, value);
            }
        }

        /// <summary>
        /// 垂直偏移量
        /// </summary>
        public double PrintTipVerticalOffset
        {
            get => _PrintTipVerticalOffset;
            set
            {
                SetValue(ref _PrintTipVerticalOffset, value);
            }
        }

        /// <summary>
        /// Loaded加载命令
        /// </summary>
        public UICommand<CADPictureBox> OnLoadCommand =>
                new UICommand<CADPictureBox>(OnLoad);

        /// <summary>
        /// Close加载命令
        /// </summary>
        public UICommand<Window> OnCloseCommand =>
                new UICommand<Window>(OnClose);

        /// <summary>
        /// 尺寸改变命令
        /// </summary>
        public UICommand OnSizeChangedCommand =>
                new UICommand(OnSizeChanged);

        /// <summary>
        /// 纸张大小改变命令
        /// </summary>
        public UICommand PaperSizeChangedCommand =>
                new UICommand(PaperSizeChanged);

        /// <summary>
        /// 跳转到全图模式命令
        /// </summary>
        public UICommand OpenFullFigureModeCommand =>
                new UICommand(OpenFullFigureMode);

        /// <summary>
        /// 开始打印
        /// </summary>
        public UICommand StartPrintCommand =>
                new UICommand(StartPrint);

        /// <summary>
        /// 选中的打印机
        /// </summary>
        public string SelectPrinter
        {
            get => _SelectPrinter;
            set => SetValue(ref _SelectPrinter, value);
        }

        /// <summary>
        /// 打印机列表
        /// </summary>
        public ObservableCollection<string> PrinterList
        {
            get => _PrinterList;
            set => SetValue(ref _PrinterList, value);
        }
        /// <summary>
        /// 选中的纸张大小
        /// </summary>
        public PaperSize SelectPaperSize
        {
            get => _SelectPaperSize;
            set => SetValue(ref _SelectPaperSize, value);
        }

        /// <summary>
        /// 纸张大小列表
        /// </summary>
        public ObservableCollection<PaperSize> PaperSizeList
        {
            get => _PaperSizeList;
            set => SetValue(ref _PaperSizeList, value);
        }
        /// <summary>
        /// 打印数量
        /// </summary>
        public short PrintCount
        {
            get => _PrintCount;
            set => SetValue(ref _PrintCount, value);
        }
        /// <summary>
        /// 打印机列表
        /// </summary>
        public ObservableCollection<string> _PrinterList = new ObservableCollection<string>();
        /// <summary>
        /// 纸张大小列表
        /// </summary>
        public ObservableCollection<PaperSize> _PaperSizeList = new ObservableCollection<PaperSize>();
        public CADPrintWindowVM()
        {
            // Both lists are read once here; printers added or removed later are not seen by this
            // instance.
            PrinterList = GetPrintList().ToObservableCollection();
            PaperSizeList = GetPaperSizeList().ToObservableCollection();

            // A4 when the default printer offers it, otherwise its first listed size.
            SelectPaperSize = PaperSizeList.FirstOrDefault(x => x.Kind == PaperKind.A4) ?? PaperSizeList.FirstOrDefault();
            // The first local queue is selected, which need not be the system default printer.
            SelectPrinter = PrinterList.FirstOrDefault();
        }
        private void OnLoad(CADPictureBox pictureBox)
        {
            // Stored even when the editor is null so that CalculatePictureBoxSize can still size
            // the box.
            cADPictureBox = pictureBox;
            if (cADEditor != null)
            {
                // White background and black default colour make the preview look like paper.
                cADEditor.Image.Painter.Settings.BackgroundColor = Color.White.ToArgb();
                cADEditor.Image.Painter.Settings.DefaultColor = Color.Black.ToArgb();
                pictureBox.MouseDown += CADPictureBox_MouseDown;
                pictureBox.MouseMove += CADPictureBox_MouseMove;
                pictureBox.MouseUp += CADPictureBox_MouseUp;
                pictureBox.MouseWheel += CADPictureBox_MouseWheel;
                pictureBox.Paint += CADPictureBox_Paint;
            }
            // Runs after the box is stored, because the size-changed calls made earlier found no
            // box to resize.
            CalculatePictureBoxSize(Landscape);
        }

        private void OnClose(Window window)
        {
            // Handlers are removed and the window closed only when an editor is present, mirroring
            // the condition under which OnLoad attached them.
            if (cADEditor != null)
            {
                cADPictureBox.MouseDown -= CADPictureBox_MouseDown;
                cADPictureBox.MouseMove -= CADPictureBox_MouseMove;
                cADPictureBox.MouseUp -= CADPictureBox_MouseUp;
                cADPictureBox.MouseWheel -= CADPictureBox_MouseWheel;
                cADPictureBox.Paint -= CADPictureBox_Paint;
                window?.Close();
            }
        }

        /// <summary>
        /// 开始打印
        /// </summary>
        private void StartPrint()
        {
            // Zero margins let the scale transform below map the whole picture box onto the full
            // page bounds.
            var printDocument = new PrintDocument();
            printDocument.DefaultPageSettings.PaperSize = SelectPaperSize;
            printDocument.DefaultPageSettings.Landscape = Landscape;
            printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);


            // 设置打印文档的页面打印参数
            printDocument.PrinterSettings.PrinterName = SelectPrinter;
            // Copies is set from PrintCount, so the printer produces that many copies of the one
            // page.
            printDocument.PrinterSettings.Copies = PrintCount;
            printDocument.PrintPage += (a, g) =>
            {
                g.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // 设置打印机全分辨率  
                g.PageSettings.PrinterResolution = new PrinterResolution { X = 300, Y = 300 };  // X 方向的分辨率，Y 方向的分辨率


                // 计算缩放因子
                float zoomFactorWidth = (float)g.PageBounds.Width / (float)cADPictureBox.Width;
                // Width and height are scaled separately. Example: A4 portrait bounds of 827x1169
                // against a 424x600 box give about 1.95 and 1.95, which match because the box
                // already has the paper's ratio.
                float zoomFactorHeigth = (float)g.PageBounds.Height / (float)cADPictureBox.Height;


                // 缩放坐标系
                g.Graphics.ScaleTransform(zoomFactorWidth, zoomFactorHeigth);

                // These painter settings are written on the shared editor, so they stay in effect
                // for the preview after printing.
                cADEditor.Image.Painter.Settings.IsShowLineWeight = false;
                cADEditor.Image.Painter.Settings.TTFSmoothing = TTFSmoothing.HighQuality;
                cADEditor.Image.IsWithoutMargins = true;
                // Drawn where the preview shows it; the transform above scales the box to the page.
                cADEditor.Image.Painter.Draw(g.Graphics, cADEditor.ImageRectangleF);

                g.Graphics.ResetTransform();
                // Only one page is produced per print job.
                g.HasMorePages = false;
            };

            // 打印文档
            printDocument.Print();
        }

        /// <summary>
        /// The box keeps its height from layout and only its width is recomputed to keep the paper
        /// ratio.
        /// </summary>
        private void OnSizeChanged()
        {
            CalculatePictureBoxSize(Landscape);
        }

        /// <summary>
        /// 纸张大小改变
        /// </summary>
        private void PaperSizeChanged()
        {
            CalculatePictureBoxSize(Landscape);
        }

        /// <summary>
        /// 跳转到全图模式
        /// </summary>
        private void OpenFullFigureMode()
        {
            // The flag is consumed and cleared by the next Paint, which fits the whole drawing
            // into the box once.
            IsFullFigureMode = true;
            cADPictureBox.Invalidate();
        }
        private void CADPictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            isDragging = true;
            startPoint = e.Location;
            // Any interaction with the preview hides the hint tip for good.
            IsShowPrintTip = false;
        }

        private void CADPictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                int deltaX = e.X - startPoint.X;
                int deltaY = e.Y - startPoint.Y;

                // Position is rebuilt as whole pixels, so any fractional part left by wheel
                // zooming is dropped on the first drag step.
                cADEditor.ImagePosition = new Point((int)cADEditor.ImagePosition.X + deltaX, (int)cADEditor.ImagePosition.Y + deltaY);
                cADPictureBox.Invalidate();

                // Resetting the anchor makes the next delta relative to this event rather than to
                // the drag start.
                startPoint = e.Location;
            }
        }

        private void CADPictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            isDragging = false;
        }


        private void CADPictureBox_MouseWheel(object sender, MouseEventArgs e)
        {
            // The point under the cursor stays fixed while zooming: its offset from the image
            // corner grows or shrinks by the zoom factor, and the corner moves by the difference.
            IsShowPrintTip = false;

            PointF imagePoint = cADEditor.ImageRectangleF.Location;
            float zoomFactor = 1.1f;

            // 鼠标相对于图片的坐标
            var mousePosX = e.X - imagePoint.X;
            var mousePosY = e.Y - imagePoint.Y;

            // A zero delta takes the zoom-out branch.
            if (e.Delta > 0)
            {
                cADEditor.ImageScale *= zoomFactor;

                // Example: corner at x=100, cursor at x=300, offset 200. Zooming in moves the
                // corner to 100 - 200*0.1 = 80, and 80 + 200*1.1 = 300 keeps the cursor point in
                // place.
                var scalX = mousePosX * (zoomFactor - 1);
                var scalY = mousePosY * (zoomFactor - 1);
                // 更新图像位置,图像以鼠标为基点缩放
                cADEditor.ImagePosition = new PointF(imagePoint.X - scalX, imagePoint.Y - scalY);
            }
            else
            {
                cADEditor.ImageScale /= zoomFactor;

                // Example with the same offset of 200: 200*(1 - 1/1.1) ≈ 18.18 moves the corner to
                // ≈118.18, and 118.18 + 200/1.1 = 300.
                var scalX = mousePosX * (1 - 1 / zoomFactor);
                var scalY = mousePosY * (1 - 1 / zoomFactor);
                // 更新图像位置,图像以鼠标为基点缩放
                cADEditor.ImagePosition = new PointF(imagePoint.X + scalX, imagePoint.Y + scalY);
            }
            cADPictureBox.Invalidate();
        }

        private void CADPictureBox_Paint(object sender, PaintEventArgs e)
        {
            if (IsFullFigureMode)
            {
                RectangleF imageBaseSizeF;
                var radio = cADEditor.ImageBaseSize.Width / cADEditor.ImageBaseSize.Height;
                // Drawings wider than the box's own shape fill the client width, others fill the
                // height. Example: a 400x200 base (radio 2) in a 600x424 box becomes 600x300.
                if (radio > (float)cADPictureBox.ClientRectangle.Width / cADPictureBox.ClientRectangle.Height)
                {
                    imageBaseSizeF = new RectangleF(0, 0, cADPictureBox.ClientRectangle.Width, cADPictureBox.ClientRectangle.Width / radio);
                }
                else
                {
                    imageBaseSizeF = new RectangleF(0, 0, cADPictureBox.ClientRectangle.Height * radio, cADPictureBox.ClientRectangle.Height);
                }
                // The fitted drawing starts at the box's top-left corner, and the scale is set to
                // match the fitted width, so later pans and zooms start from this view.
                cADEditor.ImagePosition = PointF.Empty;
                cADEditor.ImageScale = imageBaseSizeF.Width / cADEditor.ImageBaseSize.Width;

                cADEditor.Image.Painter.Draw(e.Graphics, imageBaseSizeF);
                Console.WriteLine(cADEditor.ImageScale);
                // Clearing the flag makes the fit a one-off; later paints draw at the editor's
                // current position and scale.
                IsFullFigureMode = false;
            }
            else
            {
                // Normal painting draws at the rectangle the editor derives from its current
                // position and scale, which drag and wheel change.
                cADEditor.Image.Painter.Draw(e.Graphics, new RectangleF(cADEditor.ImageRectangleF.Location, cADEditor.ImageRectangleF.Size));
                Console.WriteLine("位置:" + cADEditor.ImageRectangleF.Location.ToString() + "position:" + cADEditor.ImagePosition.ToString());
            }

        }
        /// <summary>
        /// Fits the drawing's extents into the editor's client rectangle. It can also centre it,
        /// and writes the result to the painter's draw matrix.
        /// </summary>
        public void DoResize(bool center, bool resize)
        {
            if (cADEditor.Image == null)
            {
                return;
            }
            DRect extents = cADEditor.Image.Extents;
            DRect rectangle = (DRect)cADEditor.ClientRectangle;
            if (cADEditor.Image.GraphicsOutMode == DrawGraphicsMode.LayoutViewport)
            {
                rectangle.Inflate(-1.0, -1.0);
                rectangle.Offset(-0.5, -0.5, 0.0);
            }
            // The fit scale is the smaller of the width and height ratios. Example: a 800x600 area
            // and 100x400 extents give 8 by width, but 400*8 exceeds 600, so 600/400 = 1.5 is
            // used.
            double fitScale = rectangle.Width / extents.Width;
            if (extents.Height * fitScale > rectangle.Height)
            {
                fitScale = rectangle.Height / extents.Height;
            }
            // Without a navigable draw matrix, nothing is changed.
            if (!cADEditor.Image.NavigateDrawMatrix)
            {
                return;
            }
            // Work is done on a clone, so the painter's matrix changes only at the final
            // assignment.
            CADMatrix cADMatrix = (CADMatrix)cADEditor.Image.Painter.DrawMatrix.Clone();
            if (resize)
            {
                DPoint scale = new DPoint(fitScale, fitScale, fitScale);
                if (cADEditor.Image.GraphicsOutMode == DrawGraphicsMode.ProjectionOfFlatPageOfEmf)
                {
                    // The scale along one axis is negated for EMF page projection (Z) or for
                    // converters with a crossover matrix (Y), keeping that axis' orientation.
                    scale.Z = 0.0 - scale.Z;
                }
                else if (cADEditor.Image.Converter.IsCrossoverMatrix)
                {
                    scale.Y = 0.0 - scale.Y;
                }
                cADMatrix = cADEditor.Image.GetRealImageMatrix().Scale(scale);
            }
            if (center)
            {
                // Shifts the matrix so that the image's centre, once transformed, lands on the
                // rectangle's centre.
                CADMatrix.MatOffset(cADMatrix, rectangle.Center - cADMatrix.AffinePtXMat(cADEditor.Image.Center));
            }
            // When both flags are false the draw matrix is left untouched.
            if (resize | center)
            {
                cADEditor.Image.Painter.DrawMatrix = cADMatrix;
            }
        }

        /// <summary>
        /// 重新计算绘图区域的大小
        /// </summary>
        private void CalculatePictureBoxSize(bool landscape)
        {
            // 计算画布比例
            // The first SizeChanged comes before Loaded, while there is no picture box yet; OnLoad
            // computes the size then.
            if (cADPictureBox?.Height > 0)
            {
                // PaperSize reports portrait width and height, so landscape swaps them. Example:
                // A4 is 827x1169; at height 600, portrait gives width 424 and landscape 848.
                var radio = landscape ? 
                    (double)SelectPaperSize.Height / (double)SelectPaperSize.Width : 
                    (double)SelectPaperSize.Width / (double)SelectPaperSize.Height;
                cADPictureBox.Width = (int)(cADPictureBox.Height * radio);
                cADPictureBox.Invalidate();
                // Places the tip near the top of the box. Example: a height of 600 gives -300 + 10
                // = -290; the halving is integer division.
                PrintTipVerticalOffset = - (cADPictureBox.Height / 2) + 10 ;
            }
        }

        /// <summary>
        /// 获取打印机列表
        /// </summary>
        /// <returns></returns>
        private List<string> GetPrintList()
        {
            List<string> printers = new List<string>();

            // 获取PrintQueue
            LocalPrintServer server = new LocalPrintServer();
            // Only queues on this machine are enumerated, and their names are what SelectPrinter
            // passes to the print job.
            foreach (PrintQueue queue in server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local }))
            {
                printers.Add(queue.Name);
            }
            return printers;
        }

        /// <summary>
        /// 获取打印纸张大小列表
        /// </summary>
        /// <returns></returns>
        private List<PaperSize> GetPaperSizeList()
        {
            List<PaperSize> posterPageSizes = new List<PaperSize>();
            // A new PrinterSettings targets the default printer, so the sizes listed are that
            // printer's, whichever printer is selected.
            PrinterSettings ps = new PrinterSettings();
            //遍历纸张大小名称
            foreach (PaperSize paperSize in ps.PaperSizes)
            {
                // Sizes without a name are left out of the list.
                if (!String.IsNullOrEmpty(paperSize.PaperName))
                {
                    posterPageSizes.Add(paperSize);
                }
            }
            return posterPageSizes;
        }

        /// <summary>
        /// 单例对象懒加载
        /// </summary>
        private static readonly Lazy<CADPrintWindowVM> _current
            = new Lazy<CADPrintWindowVM>(() => new CADPrintWindowVM());
    }

}
