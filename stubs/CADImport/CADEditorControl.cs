// Plain stand-in for the commercial CAD library CADImport (CAD .NET): the WinForms editor control
// that loads a drawing (or a raster picture), shows it in a picture box, zooms and pans it, and
// creates polylines from clicks after its "tlbPolyline" tool button.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CADImport.Professional;

namespace CADImport.CADImportControls
{
    public class CADPictureBox : Control
    {
        public CADPictureBox()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
        }
    }

    public class CADEditorControl : UserControl
    {
        private const float ZoomStep = 1.25f;
        private readonly StatusBar statusBar = new StatusBar();
        private readonly PropertyGrid propertyGrid = new PropertyGrid { Dock = DockStyle.Right };
        private PointF imagePosition;
        private float imageScale = 1;
        private SetRasterSizeForm setRasterSizeForm;
        private bool dragging;
        private Point dragFrom;

        public CADEditorControl()
        {
            Size = new Size(800, 600);
            EditorCADPictureBox.Dock = DockStyle.Fill;
            ToolsPanel.Dock = DockStyle.Top;
            foreach (string name in CADConst.ToolbarButtonNames)
            {
                ToolsPanel.Buttons.Add(new ToolBarButton(name) { Name = name });
            }
            ToolsPanel.ButtonClick += (s, e) =>
            {
                if (e.Button.Name == "tlbPolyline")
                    EntitiesCreator.Type = CreatorType.Polyline;
            };
            // The first control added is docked last, so the picture box fills what the panels leave.
            Controls.AddRange(new Control[] { EditorCADPictureBox, propertyGrid, ToolsPanel, statusBar });
            EditorCADPictureBox.Paint += (s, e) => Image?.Painter.Draw(e.Graphics, ImageRectangleF);
            EditorCADPictureBox.MouseDown += PictureBox_MouseDown;
            EditorCADPictureBox.MouseMove += PictureBox_MouseMove;
            EditorCADPictureBox.MouseUp += PictureBox_MouseUp;
            EditorCADPictureBox.MouseWheel += (s, e) => Zoom(e.Delta > 0 ? ZoomStep : 1 / ZoomStep, e.Location);
            EditorCADPictureBox.Resize += (s, e) => CalculateNewSizeImage();
        }

        public CADImage Image { get; private set; }
        public CADPictureBox EditorCADPictureBox { get; } = new CADPictureBox();
        public ToolBar ToolsPanel { get; } = new ToolBar { Appearance = ToolBarAppearance.Flat };
        public EntitiesCreator EntitiesCreator { get; } = new EntitiesCreator();

        public bool ToolsPanelVisible
        {
            get => ToolsPanel.Visible;
            set => ToolsPanel.Visible = value;
        }

        /// <summary>The status bar shows the drawing coordinates under the cursor.</summary>
        public bool StatusBarPanelVisible
        {
            get => statusBar.Visible;
            set => statusBar.Visible = value;
        }

        /// <summary>The property panel shows the selected entity.</summary>
        public bool PropertyEntityPanelVisible
        {
            get => propertyGrid.Visible;
            set => propertyGrid.Visible = value;
        }

        /// <summary>The picture box size at which the whole drawing fits, at ImageScale 1.</summary>
        public SizeF ImageBaseSize { get; private set; }

        /// <summary>The top-left corner of the drawing in the picture box.</summary>
        public PointF ImagePosition
        {
            get => imagePosition;
            set
            {
                imagePosition = value;
                EditorCADPictureBox.Invalidate();
            }
        }

        public float ImageScale
        {
            get => imageScale;
            set
            {
                imageScale = value;
                EditorCADPictureBox.Invalidate();
            }
        }

        public RectangleF ImageRectangleF => new RectangleF(imagePosition, new SizeF(ImageBaseSize.Width * imageScale, ImageBaseSize.Height * imageScale));

        public SetRasterSizeForm SetRasterSizeForm => setRasterSizeForm ?? (setRasterSizeForm = new SetRasterSizeForm());

        /// <summary>
        /// Loads a .dxf (or a .dwg that holds DXF text, as this stand-in writes them) or, for any
        /// other extension, a raster picture; a file it cannot read throws.
        /// </summary>
        public void LoadFile(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            Image = new CADImage(extension == ".dxf" || extension == ".dwg" ? CADConverter.ReadDXF(fileName) : CADConverter.ReadPicture(fileName));
            EntitiesCreator.Type = CreatorType.None;
            propertyGrid.SelectedObject = null;
            CalculateNewSizeImage();
        }

        /// <summary>Fits the whole drawing into the picture box, centred.</summary>
        public void CalculateNewSizeImage()
        {
            if (Image == null)
                return;
            Size box = EditorCADPictureBox.ClientSize;
            DRect extents = Image.Extents;
            double k = Math.Min(box.Width / Math.Max(extents.Width, 1e-9), box.Height / Math.Max(extents.Height, 1e-9));
            ImageBaseSize = new SizeF((float)(extents.Width * k), (float)(extents.Height * k));
            imageScale = 1;
            ImagePosition = new PointF((box.Width - ImageBaseSize.Width) / 2, (box.Height - ImageBaseSize.Height) / 2);
        }

        public void DoZoomIn()
        {
            Zoom(ZoomStep, new PointF(EditorCADPictureBox.ClientSize.Width / 2f, EditorCADPictureBox.ClientSize.Height / 2f));
        }

        public void DoZoomOut()
        {
            Zoom(1 / ZoomStep, new PointF(EditorCADPictureBox.ClientSize.Width / 2f, EditorCADPictureBox.ClientSize.Height / 2f));
        }

        /// <summary>Zooms by factor, keeping the drawing point under at in place.</summary>
        private void Zoom(float factor, PointF at)
        {
            imageScale *= factor;
            ImagePosition = new PointF(at.X - (at.X - imagePosition.X) * factor, at.Y - (at.Y - imagePosition.Y) * factor);
        }

        /// <summary>Removes the selected entities from the drawing; the selection is then empty.</summary>
        public void DeleteSelectedEntities()
        {
            if (Image == null)
                return;
            Image.Entities.RemoveAll(e => Image.Selector.SelectedEntities.Contains(e));
            ClearSelection();
        }

        public void ClearSelection()
        {
            Image?.Selector.SelectedEntities.Clear();
            EntitiesCreator.Current = null;
            propertyGrid.SelectedObject = null;
            EditorCADPictureBox.Invalidate();
        }

        private void PictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            dragging = EntitiesCreator.Type == CreatorType.None && e.Button == MouseButtons.Left;
            dragFrom = e.Location;
        }

        private void PictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                ImagePosition = new PointF(imagePosition.X + e.X - dragFrom.X, imagePosition.Y + e.Y - dragFrom.Y);
                dragFrom = e.Location;
            }
            if (Image != null)
            {
                DPoint at = Image.Painter.DrawMatrix.Inverse(new DPoint(e.X, e.Y, 0));
                statusBar.Text = $"{at.X:0.###}, {at.Y:0.###}";
            }
        }

        /// <summary>While creating, each left click adds a point to the polyline being built, which is the selection.</summary>
        private void PictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
            if (EntitiesCreator.Type != CreatorType.Polyline || e.Button != MouseButtons.Left || Image == null)
                return;
            if (EntitiesCreator.Current == null || !Image.Entities.Contains(EntitiesCreator.Current))
            {
                EntitiesCreator.Current = new CADPolyLine();
                Image.Entities.Add(EntitiesCreator.Current);
                Image.Selector.SelectedEntities.Clear();
                Image.Selector.SelectedEntities.Add(EntitiesCreator.Current);
                propertyGrid.SelectedObject = EntitiesCreator.Current;
            }
            EntitiesCreator.Current.PolyPoints.Add(Image.Painter.DrawMatrix.Inverse(new DPoint(e.X, e.Y, 0)));
            EditorCADPictureBox.Invalidate();
        }
    }

    /// <summary>Asks for the width and height in pixels of a raster export.</summary>
    public class SetRasterSizeForm : Form
    {
        private readonly NumericUpDown width = new NumericUpDown { Minimum = 1, Maximum = 100000, Location = new Point(12, 12) };
        private readonly NumericUpDown height = new NumericUpDown { Minimum = 1, Maximum = 100000, Location = new Point(12, 40) };

        public SetRasterSizeForm()
        {
            ClientSize = new Size(220, 104);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(12, 70) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(110, 70) };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { width, height, ok, cancel });
            // The height follows the width in the drawing's proportions.
            width.ValueChanged += (s, e) =>
            {
                if (Image != null && Image.Extents.Width > 0)
                    height.Value = Clamp(height, (double)width.Value * Image.Extents.Height / Image.Extents.Width);
            };
        }

        public CADImage Image { get; set; }

        public string SaveFileName
        {
            get => Text;
            set => Text = value;
        }

        public DRect CurrentSize
        {
            get => SizeImage;
            set
            {
                width.Value = Clamp(width, value.Width);
                height.Value = Clamp(height, value.Height);
            }
        }

        public DRect SizeImage => new DRect(0, 0, (double)width.Value, (double)height.Value);

        public System.Drawing.Imaging.PixelFormat ImagePixelFormat { get; set; } = System.Drawing.Imaging.PixelFormat.Format24bppRgb;

        private static decimal Clamp(NumericUpDown box, double value)
        {
            return Math.Max(box.Minimum, Math.Min(box.Maximum, (decimal)Math.Round(value)));
        }
    }
}
