/*
 * Hosts a CAD drawing viewer with area measurement. A file path arrives by navigation, drag-drop
 * or the open dialog. LoadCadFile shows a loading spinner, sets up SHX fonts, clears earlier
 * measurements, builds a new CADEditorControl and loads the file, then hooks the picture box's
 * mouse and paint events. In measurement mode, mouse-up clicks collect screen points while the
 * editor's polyline creator draws the shape. A right click closes the polyline and stores it as an
 * AreaMdimension in CustomCadDatas. Every paint redraws the stored areas with their area and
 * perimeter text, plus the line still being drawn.
 */
using CADImport;
using CADImport.CADImportControls;
using CADImport.Professional;
using Torlavex.UI.Mvvm;
using PictureViewer.Controls.Loading;
using PictureViewer.Helper;
using PictureViewer.Interfaces;
using PictureViewer.Models;
using static PictureViewer.Models.CadData;
using PictureViewer.Navigation;
using PictureViewer.Tool;
using PictureViewer.Tool.Help;
using PictureViewer.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using LvCont = PictureViewer.Controls;

namespace PictureViewer.ViewModels
{
    public class CADImageViewModel : UIVm, INavigatableModel,IDragViewModel
    {
        /// <summary>
        /// Each getter builds a new UICommand on every access rather than caching one.
        /// </summary>
        public UICommand DoZoomInCommand => new UICommand(DoZoomIn);
        public UICommand DoZoomOutCommand => new UICommand(DoZoomOut);
        public UICommand FitViewCommand => new UICommand(FitView);
        public UICommand OpenCADFileCommand => new UICommand(OpenCADFiles);
        public UICommand EscAreaMeasureCommand => new UICommand(EscAreaMeasure);
        public UICommand StartAreaMeasureCommand => new UICommand(StartAreaMeasure);
        public UICommand ChangeMarkVisiableCommand => new UICommand(ChangeMarkVisiable);

        // 打印
        public UICommand PrintPreviewCommand => new UICommand(PrintPreview);

        /// <summary>
        /// Used only to hand image files over to the image display view when one is dragged in.
        /// </summary>
        private INavigateService navigationService;

        private DispatcherContainer _dispatcherContainer;

        public DispatcherContainer DispatcherContainer
        {
            get => _dispatcherContainer;
            set => SetValue(ref _dispatcherContainer, value);
        }

        private CADEditorControl _CADEditor;
        public CADEditorControl CADEditor
        {
            get => _CADEditor;
            set => SetValue(ref _CADEditor, value);
        }

        private bool _IsStartAreaMeasure;
        public bool IsStartAreaMeasure
        {
            get => _IsStartAreaMeasure;
            set => SetValue(ref _IsStartAreaMeasure, value);
        }

        private bool _IsShowMark = true;
        public bool IsShowMark
        {
            get => _IsShowMark;
            set => SetValue(ref _IsShowMark, value);
        }

        /// <summary>
        /// Screen pixel points from mouse-ups during a measurement; they only drive the preview
        /// lines and are cleared when a measurement finishes or is escaped.
        /// </summary>
        public List<System.Drawing.Point> AreaPoints = new List<System.Drawing.Point>();
        /// <summary>
        /// The latest cursor position, used as the open end of the preview line.
        /// </summary>
        private System.Drawing.Point MouseCurrentPoint;
        public CADImageViewModel(INavigateService navigationService)
        {
            this.navigationService = navigationService;
        }

        // 设置loading
        private async Task SetLoadingControlAsync(DispatcherContainer container, bool visibility)
        {
            // A null container is ignored, so the finally block in LoadCadFile can call this
            // unconditionally.
            if (container == null)
                return;
            if (visibility)
                await container.Show<LoadingControl>(null);
            else
                await container.Hide();
        }

        /// <summary>
        /// Finished measurements, stored in drawing coordinates; RestoreDefault clears them on
        /// every file load.
        /// </summary>
        public List<CustomCadData> CustomCadDatas { get; set; } = new List<CustomCadData>();

        /// <summary>
        /// Runs fire-and-forget from navigation, drag-drop and the open dialog; every exception
        /// inside ends in a failure tip window rather than reaching the caller.
        /// </summary>
        private async void LoadCadFile(string filePath)
        {
            try
            {
                // A fresh 36x36 container hosts the spinner on each load, and the finally block
                // hides this same container.
                DispatcherContainer = new DispatcherContainer()
                {
                    Width = 36,
                    Height = 36
                };
                await SetLoadingControlAsync(DispatcherContainer, true);
                // Yields to the dispatcher for a second so the spinner can appear before the file
                // load starts.
                await Task.Delay(1000);
                string shxpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shx");
                if (Directory.Exists(shxpath))
                {
                    // Appends the app's "shx" folder to the global search list, adding a semicolon
                    // only when the list already has entries; for example "C:\fonts" becomes
                    // "C:\fonts;<base>\shx".
                    CADConst.SHXSearchPaths += (CADConst.SHXSearchPaths.Length > 0 ? ";" : "") + shxpath;
                }
                // Global defaults switch to SHX fonts with TrueType off; the same three settings
                // are applied again to the loaded image below.
                CADConst.DefaultSHXParameters.UseTTFFonts = false;
                CADConst.DefaultSHXParameters.UseMultyTTFFonts = false;
                CADConst.DefaultSHXParameters.UseSHXFonts = true;
                // Clears measurements before the new editor replaces the old one, so areas from
                // the previous drawing are not painted over the new one.
                RestoreDefault();
                // The built-in tool, status and property panels are hidden; zoom, fit and
                // measurement are driven by this view model's commands instead.
                CADEditor = new CADImport.CADImportControls.CADEditorControl()
                {
                    ToolsPanelVisible = false,
                    StatusBarPanelVisible=false,
                    PropertyEntityPanelVisible=false,
                };
                CADEditor.LoadFile(filePath);
                await Task.Delay(500);
                // Handlers are attached and entity selection is disabled only when loading
                // produced an image.
                if (CADEditor.Image != null)
                {
                    RegisterEvent();
                    CADEditor.Image.SelectionMode = SelectionEntityMode.None;
                    CADEditor.Image.UseTTFFonts = false;
                    CADEditor.Image.UseMultyTTFFonts = false;
                    CADEditor.Image.UseSHXFonts = true;
                }
            }
            catch (Exception)
            {
                // The modal tip blocks until it is closed, and the finally block still hides the
                // spinner afterwards.
                ShowInfoTipWindow(false,LanguageHelper.GetValue("Lang_UnableOpenFile"));
                return;
            }
            finally
            {
                //隐藏Loading
                await SetLoadingControlAsync(DispatcherContainer, false);
            }

        }
        private void ShowInfoTipWindow(bool success, string message)
        {
            var tipWindow = new InfoTipWindow(success, message);
            tipWindow.ShowDialog();
        }
        /// <summary>
        /// 对CAD图绑定事件
        /// </summary>
        private void RegisterEvent()
        {
            if (CADEditor != null)
            {
                CADEditor.EditorCADPictureBox.MouseDown += EditorCADPictureBox_MouseDown;
                CADEditor.EditorCADPictureBox.MouseMove += EditorCADPictureBox_MouseMove;
                CADEditor.EditorCADPictureBox.MouseUp += EditorCADPictureBox_MouseUp;
                CADEditor.EditorCADPictureBox.Paint += EditorCADPictureBox_Paint;
            }
        }

        public void OnNavigated(object param)
        {
            // Only a string naming an existing file triggers a load; any other parameter is
            // ignored.
            if (param is string flPath && File.Exists(flPath)) LoadCadFile(flPath);
        }

        public void LoadDragFile(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                // The upper-cased extension is matched against the associated image extensions; an
                // image goes to the display view instead of being loaded as CAD.
                if (SetAssoicateService.extension.Contains(Path.GetExtension(filePath).ToUpper()))
                {
                    navigationService.NavigateTo("PictureViewer.View.DisplayImageView", filePath);
                    return;
                }
                LoadCadFile(filePath);
            }
        }

        /// <summary>
        /// 多选
        /// </summary>
        public void OpenCADFiles()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // Builds a single filter from cadExtension; for example, entries ".dwg" and ".dxf"
            // give "All Files|*.dwg;*.dxf".
            dlg.Filter = "All Files|*" + String.Join(";*", SetAssoicateService.cadExtension); 
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                LoadCadFile(dlg.FileName);
            }
        }

        /// <summary>
        /// 放大
        /// </summary>
        private void DoZoomIn()
        {
            CADEditor?.DoZoomIn();
        }

        /// <summary>
        /// 缩小
        /// </summary>
        private void DoZoomOut()
        {
            CADEditor?.DoZoomOut();
        }

        /// <summary>
        /// 适应窗口大小
        /// </summary>
        private void FitView()
        {
            // Recomputes the image size so the whole drawing fits the control.
            CADEditor?.CalculateNewSizeImage();
        }

        // 开始画区域
        private void StartAreaMeasure()
        {
            if (CADEditor != null)
            {
                // The flag is set first so the mouse and paint handlers act; "tlbPolyline"
                // switches the editor's creator to polyline drawing, and the repaint shows the
                // start prompt.
                IsStartAreaMeasure = true;
                CADEditorControlHelper.SetCreatorType("tlbPolyline", CADEditor);
                CADEditor.EditorCADPictureBox.Invalidate();
            }
        }
        //退出画区域
        private void EscAreaMeasure()
        {
            if (CADEditor != null && IsStartAreaMeasure)
            {
                IsStartAreaMeasure = false;
                AreaPoints.Clear();
                // Removes the selected entities, which is where the mouse-up handler reads the
                // drawn polyline from, then clears the selection and repaints so the preview lines
                // and prompt disappear.
                CADEditor.DeleteSelectedEntities();
                CADEditor.ClearSelection();
                CADEditor.EditorCADPictureBox.Invalidate();
            }
        }
        private void EditorCADPictureBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            
        }

        private void EditorCADPictureBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Counts a click only while a creator is active and measurement is on; every
                // mouse-up, left or right, adds a point.
                if (CADEditor.EntitiesCreator.Type != CreatorType.None && IsStartAreaMeasure)
                {
                    AreaPoints.Add(new System.Drawing.Point(e.X, e.Y));
                    // A right click finishes the measurement: the first selected entity, if it is
                    // a polyline, is closed, and its drawing-coordinate points, bounding box and
                    // center are stored.
                    if (e.Button == System.Windows.Forms.MouseButtons.Right)
                    {
                        var selectEntity = CADEditor.Image.Selector.SelectedEntities;
                        if (selectEntity != null && selectEntity.Count() > 0 && selectEntity[0] is CADPolyLine polyLine)
                        {
                            polyLine.Closed = true;
                            if (polyLine.PolyPoints.Count() > 0)
                            {
                                CustomCadDatas.Add(new CustomCadData
                                {
                                    DataType = CustomDataType.AreaMdimension,
                                    data = new AreaMdimension
                                    {
                                        DPoints = polyLine.PolyPoints,
                                        Center = polyLine.Box.Center,
                                        DRect = polyLine.Box
                                    }
                                });
                            }
                        }
                        // Exits measurement and resets the creator so later clicks draw nothing;
                        // the stored points are then painted by the paint handler.
                        AreaPoints.Clear();
                        EscAreaMeasure();
                        CADEditor.EntitiesCreator.Type = CreatorType.None;
                    }
                    CADEditor.EditorCADPictureBox.Invalidate();
                }
            }
            catch (Exception)
            {
            }
        }

        private void EditorCADPictureBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (CADEditor != null && IsStartAreaMeasure)
            {
                // Tracks the cursor and repaints so the preview segment follows the mouse.
                MouseCurrentPoint = new System.Drawing.Point(e.X, e.Y);
                CADEditor.EditorCADPictureBox.Invalidate();
                
            }
         
        }

        private void EditorCADPictureBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                // Both overlays are painted on top of the CAD rendering on each repaint of the
                // picture box.
                DrawAreaDimension(e.Graphics);
                DrawAreaMeasureDesc(e.Graphics);
            }
            catch (Exception)
            {
            }
        }

        private void DrawAreaDimension(System.Drawing.Graphics graphics)
        {
            if (CADEditor != null && IsShowMark)
            {
                foreach (var item in CustomCadDatas)
                {
                    if (item.Visiable)
                    {
                        // At least three points are needed to enclose an area. Each point is
                        // converted to screen space with Image.GetPoint on every paint, so the
                        // overlay follows zoom and pan, while dPoints keeps drawing coordinates (Z
                        // 0) for the measurement.
                        if (item.data is AreaMdimension area && area.DPoints.Count() > 2)
                        {
                            CADCollection<DPoint> dPoints = new CADCollection<DPoint>();
                            List<System.Drawing.PointF> newPoints = new List<System.Drawing.PointF>();
                            foreach (var areaPoint in area.DPoints)
                            {
                                var newPoint = CADEditor.Image.GetPoint(areaPoint);
                                dPoints.Add(new DPoint(areaPoint.X,areaPoint.Y,0));
                                newPoints.Add(new System.Drawing.Point(newPoint.X, newPoint.Y));
                            }
                            // A yellow 1px outline with a translucent green fill (alpha 80 of
                            // 255), using alternate fill mode for self-crossing shapes.
                            graphics.DrawClosedCurve(new System.Drawing.Pen(System.Drawing.Color.Yellow, 1), newPoints.ToArray());
                            using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(80, System.Drawing.Color.Green)))
                            {
                                graphics.FillClosedCurve(brush, newPoints.ToArray(), System.Drawing.Drawing2D.FillMode.Alternate);
                            }
                            using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.Green))
                            {
                                // A selected item also gets a dashed 2px yellow outline and an
                                // opaque green fill.
                                if (item.IsSelect)
                                {
                                    var p = new System.Drawing.Pen(System.Drawing.Color.Yellow, 2);
                                    p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                                    graphics.DrawClosedCurve(p, newPoints.ToArray());
                                    graphics.FillClosedCurve(brush, newPoints.ToArray(), System.Drawing.Drawing2D.FillMode.Alternate);
                                }
                            }
                          // Area and perimeter are computed from drawing coordinates, not pixels,
                          // so they do not change with zoom; the label is drawn only when both
                          // strings are non-empty.
                          var result= RegionAreaHelper.CalculateAreaPerimeter(dPoints);
                            if (!string.IsNullOrEmpty(result.Item1) && !string.IsNullOrEmpty(result.Item2))
                            {
                                var center = CADEditor.Image.GetPoint(area.Center);
                                using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.Yellow))
                                {
                                    string text = LanguageHelper.GetValue("Lang_RegionArea") + result.Item1+"\n"+ LanguageHelper.GetValue("Lang_Perimeter") + result.Item2;
                                    // The two-line label starts at 10pt, is sized to fit the
                                    // polygon's screen bounding rectangle, and is centered both
                                    // ways inside it.
                                    var rect = RegionAreaHelper.GetBoundingRectangle(newPoints);
                                         var font = RegionAreaHelper.CalculateFontSize(graphics, text,
                                        rect.Size, new System.Drawing.Font("微软雅黑", 10));
                                    System.Drawing.StringFormat stringFormat = new System.Drawing.StringFormat();
                                    stringFormat.Alignment = System.Drawing.StringAlignment.Center;
                                    stringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                                    graphics.DrawString(text, font, brush,rect, stringFormat);
                                   
                                }
                            }
                        }
                    }
                }
            }
        }

        // 画区域测量描述
        private void DrawAreaMeasureDesc(System.Drawing.Graphics graphics)
        {
            if (IsStartAreaMeasure)
            {
                // With one point, a line runs from it to the cursor; with more, a polyline joins
                // all points and a segment runs from the last one to the cursor; with none, only
                // the prompt is drawn.
                if (AreaPoints.Count() == 1)
                {
                    var pentPoints = new System.Drawing.PointF[2] { AreaPoints[0], MouseCurrentPoint };
                    graphics.DrawLines(new System.Drawing.Pen(System.Drawing.Color.White, 1), pentPoints);
                }
                else if (AreaPoints.Count() > 1)
                {
                    graphics.DrawLines(new System.Drawing.Pen(System.Drawing.Color.White, 1), AreaPoints.ToArray());
                    System.Drawing.PointF[] pentPoints = new System.Drawing.PointF[2] { AreaPoints.Last(), MouseCurrentPoint };
                    graphics.DrawLines(new System.Drawing.Pen(System.Drawing.Color.White, 1), pentPoints);
                }
                var textFont = new System.Drawing.Font("微软雅黑", 12);
       // Shows the start prompt before the first point and the finish prompt after it.
       string text = AreaPoints.Count() == 0 ? LanguageHelper.GetValue("Lang_StartAreaMeasure") :
                    LanguageHelper.GetValue("Lang_EndAreaMeasure");
                // Centers the prompt horizontally 20px from the top; for example, a client width
                // of 800 and a text width of 200 give x = 400 - 100 = 300.
                var clientMidX = CADEditor.EditorCADPictureBox.ClientRectangle.Left + CADEditor.EditorCADPictureBox.ClientRectangle.Width / 2;
                var textSize = graphics.MeasureString(text, textFont).ToSize();
                var textRectangle = new System.Drawing.Rectangle(new System.Drawing.Point(clientMidX - textSize.Width / 2, 20), textSize);
                // A gray box is filled behind the text so it stays readable over the drawing.
                graphics.FillRectangle(System.Drawing.Brushes.Gray, textRectangle);
                // 绘制文本
                graphics.DrawString(text,textFont, new System.Drawing.SolidBrush(System.Drawing.Color.Yellow),textRectangle.X, textRectangle.Y);
            }
        }

        // 隐藏/显示标识
        private void ChangeMarkVisiable()
        {
            // Only repaints; DrawAreaDimension reads IsShowMark on that repaint, and this command
            // does not change the flag itself.
            if(CADEditor!=null)
               CADEditor.EditorCADPictureBox.Invalidate();
        }
        /// <summary>
        /// 恢复默认值
        /// </summary>
        public void RestoreDefault()
        {
            // Drops stored measurements and in-progress points and leaves measurement mode.
            CustomCadDatas.Clear();
            AreaPoints.Clear();
            IsStartAreaMeasure = false;
        }

        // 打印
        private void PrintPreview()
        {
            // The print window works on the same editor, so position, scale and both background
            // colors are saved before it opens and restored after it closes, with the draw mode
            // set back to Normal.
            if (CADEditor?.Image != null)
            {
                var locatoin = CADEditor.ImagePosition;
                var scale = CADEditor.ImageScale;
                var backgroupColor = CADEditor.Image.BackgroundColor;
                var bgColors = CADEditor.EditorCADPictureBox.BackColor;
                var cadPrintWindow = new CADPrintWindow(CADEditor);
                cadPrintWindow.ShowDialog();
                CADEditor.ImagePosition = locatoin;
                CADEditor.ImageScale = scale;
                CADEditor.Image.Painter.Settings.DrawMode = CADDrawMode.Normal;
                CADEditor.Image.BackgroundColor = backgroupColor;
                CADEditor.EditorCADPictureBox.BackColor = bgColors;
            }
        }
    }
}
