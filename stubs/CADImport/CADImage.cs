// Plain stand-in for the commercial CAD library CADImport (CAD .NET): a loaded drawing, drawn with
// System.Drawing on screen, on paper and into raster pictures and metafiles.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;

namespace CADImport
{
    /// <summary>Normal and Standard are the same mode: each entity in its own colour.</summary>
    public enum CADDrawMode
    {
        Normal = 0,
        Standard = Normal,
        /// <summary>Every entity in the default colour.</summary>
        Bicolor
    }

    public enum TTFSmoothing
    {
        None,
        HighQuality
    }

    public enum DrawGraphicsMode
    {
        GDIPlus,
        LayoutViewport,
        ProjectionOfFlatPageOfEmf
    }

    public enum SelectionEntityMode
    {
        Enabled,
        None
    }

    public class CADImage
    {
        internal readonly List<CADEntity> Entities;

        internal CADImage(List<CADEntity> entities)
        {
            Entities = entities;
            Painter = new CADPainter(this);
            if (entities.Count > 0)
            {
                DRect[] boxes = entities.Select(e => e.Box).ToArray();
                Extents = new DRect(boxes.Min(b => b.Left), boxes.Max(b => b.Top), boxes.Max(b => b.Right), boxes.Min(b => b.Bottom));
            }
        }

        public CADPainter Painter { get; }
        public CADSelector Selector { get; } = new CADSelector();
        public CADConverter Converter { get; } = new CADConverter();
        /// <summary>The editor picks entities only through its creator, so this is kept and read by nothing else.</summary>
        public SelectionEntityMode SelectionMode { get; set; } = SelectionEntityMode.Enabled;
        // Text is always drawn with a TrueType font by this stand-in; the font choices are kept only.
        public bool UseTTFFonts { get; set; } = true;
        public bool UseMultyTTFFonts { get; set; } = true;
        public bool UseSHXFonts { get; set; }
        /// <summary>Whether the painter fits the drawing edge to edge, with no 1% margin.</summary>
        public bool IsWithoutMargins { get; set; }
        /// <summary>Circles are drawn as polygons of this many sides.</summary>
        public int NumberOfPartsInCircle { get; set; } = 64;
        /// <summary>This stand-in draws through GDI+ only.</summary>
        public DrawGraphicsMode GraphicsOutMode => DrawGraphicsMode.GDIPlus;
        public bool NavigateDrawMatrix { get; set; } = true;

        public Color BackgroundColor
        {
            get => Color.FromArgb(Painter.Settings.BackgroundColor);
            set => Painter.Settings.BackgroundColor = value.ToArgb();
        }

        /// <summary>
        /// The box around every entity as loaded, in drawing units (TopLeft has the larger Y).
        /// Entities created later do not move it, so the view stays put while drawing.
        /// </summary>
        public DRect Extents { get; }

        public DPoint Center => Extents.Center;

        /// <summary>Drawing units one to one, before any fitting to a device.</summary>
        public CADMatrix GetRealImageMatrix() => new CADMatrix();

        /// <summary>Where a drawing point was last drawn on the device.</summary>
        public Point GetPoint(DPoint point)
        {
            DPoint p = Painter.DrawMatrix.AffinePtXMat(point);
            return new Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
        }

        /// <summary>The editor's client rectangle plays no part: the whole drawing fills the picture.</summary>
        public void SaveToFile(string fileName, ImageFormat format, DRect size, Rectangle clientRect, PixelFormat pixelFormat)
        {
            SaveToFile(fileName, format, size, pixelFormat);
        }

        public void SaveToFile(string fileName, ImageFormat format, DRect size, PixelFormat pixelFormat)
        {
            int width = Math.Max(1, (int)Math.Round(size.Width)), height = Math.Max(1, (int)Math.Round(size.Height));
            using (var bitmap = new Bitmap(width, height, pixelFormat))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    if (Painter.Settings.IsShowBackground)
                        g.Clear(Color.FromArgb(Painter.Settings.BackgroundColor));
                    DrawAside(g, new RectangleF(0, 0, width, height));
                }
                bitmap.Save(fileName, format);
            }
        }

        /// <summary>The editor's client rectangle plays no part: the whole drawing fills the picture.</summary>
        public void ExportToMetafile(string fileName, DRect size, Rectangle clientRect)
        {
            ExportToMetafile(fileName, size);
        }

        /// <summary>GDI+ records EMF only, so a .wmf name gets EMF records too.</summary>
        public void ExportToMetafile(string fileName, DRect size)
        {
            var bounds = new RectangleF(0, 0, (float)Math.Max(1, size.Width), (float)Math.Max(1, size.Height));
            using (var reference = new Bitmap(1, 1))
            using (var referenceGraphics = Graphics.FromImage(reference))
            {
                IntPtr hdc = referenceGraphics.GetHdc();
                Metafile metafile;
                try
                {
                    metafile = new Metafile(fileName, hdc, bounds, MetafileFrameUnit.Pixel);
                }
                finally
                {
                    referenceGraphics.ReleaseHdc(hdc);
                }
                using (metafile)
                using (var g = Graphics.FromImage(metafile))
                {
                    DrawAside(g, bounds);
                }
            }
        }

        /// <summary>Draws into an export without moving the on-screen view that GetPoint reads.</summary>
        private void DrawAside(Graphics g, RectangleF rect)
        {
            CADMatrix view = Painter.DrawMatrix;
            try
            {
                Painter.Draw(g, rect);
            }
            finally
            {
                Painter.DrawMatrix = view;
            }
        }
    }

    public class CADSelector
    {
        public CADCollection<CADEntity> SelectedEntities { get; } = new CADCollection<CADEntity>();
    }

    public class CADPainterSettings
    {
        public int BackgroundColor { get; set; } = Color.White.ToArgb();
        public int DefaultColor { get; set; } = Color.Black.ToArgb();
        public bool IsShowBackground { get; set; } = true;
        public bool IsShowLineWeight { get; set; } = true;
        public TTFSmoothing TTFSmoothing { get; set; } = TTFSmoothing.HighQuality;
        public CADDrawMode DrawMode { get; set; } = CADDrawMode.Normal;

        private CADPainterSettings saved;

        public void SaveParams()
        {
            saved = (CADPainterSettings)MemberwiseClone();
        }

        public void RestoreParams()
        {
            if (saved == null)
                return;
            BackgroundColor = saved.BackgroundColor;
            DefaultColor = saved.DefaultColor;
            IsShowBackground = saved.IsShowBackground;
            IsShowLineWeight = saved.IsShowLineWeight;
            TTFSmoothing = saved.TTFSmoothing;
            DrawMode = saved.DrawMode;
        }
    }

    public class CADPainter
    {
        // AutoCAD colour indexes 1 to 6; 7 (white or black) and the rest take the default colour.
        private static readonly Color[] IndexColors = { Color.Red, Color.Yellow, Color.Lime, Color.Cyan, Color.Blue, Color.Magenta };
        private readonly CADImage image;

        internal CADPainter(CADImage image)
        {
            this.image = image;
        }

        public CADPainterSettings Settings { get; } = new CADPainterSettings();

        /// <summary>Drawing to device, as set by the last Draw with a rectangle.</summary>
        public CADMatrix DrawMatrix { get; set; } = new CADMatrix();

        /// <summary>
        /// Fits the whole drawing into rect, centred, and draws it; an empty rect draws with the
        /// current DrawMatrix, that is where the drawing was last drawn.
        /// </summary>
        public void Draw(Graphics g, RectangleF rect)
        {
            DRect extents = image.Extents;
            if (!rect.IsEmpty)
            {
                // Without IsWithoutMargins the drawing keeps 1% of the rectangle clear on each side.
                if (!image.IsWithoutMargins)
                    rect.Inflate(-rect.Width / 100, -rect.Height / 100);
                double scale = Math.Min(rect.Width / Math.Max(extents.Width, 1e-9), rect.Height / Math.Max(extents.Height, 1e-9));
                CADMatrix matrix = new CADMatrix().Scale(new DPoint(scale, -scale, scale));
                var rectCenter = new DPoint(rect.X + rect.Width / 2, rect.Y + rect.Height / 2, 0);
                CADMatrix.MatOffset(matrix, rectCenter - matrix.AffinePtXMat(extents.Center));
                DrawMatrix = matrix;
            }
            CADMatrix m = DrawMatrix;
            if (Settings.IsShowBackground)
            {
                PointF topLeft = Map(m, extents.TopLeft), bottomRight = Map(m, extents.BottomRight);
                using (var brush = new SolidBrush(Color.FromArgb(Settings.BackgroundColor)))
                    g.FillRectangle(brush, topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
            }
            g.TextRenderingHint = Settings.TTFSmoothing == TTFSmoothing.HighQuality ? TextRenderingHint.AntiAlias : TextRenderingHint.SystemDefault;
            foreach (CADEntity entity in image.Entities.ToArray())
            {
                Color color = ColorOf(entity);
                // Line weights are hundredths of a millimetre.
                float width = Settings.IsShowLineWeight && entity.LineWeight > 0 ? entity.LineWeight / 2540f * g.DpiX : 1f;
                using (var pen = new Pen(color, width))
                using (var brush = new SolidBrush(color))
                {
                    DrawEntity(g, m, entity, pen, brush);
                }
            }
        }

        internal Color ColorOf(CADEntity entity)
        {
            return Settings.DrawMode != CADDrawMode.Bicolor && entity.ColorIndex >= 1 && entity.ColorIndex <= 6
                ? IndexColors[entity.ColorIndex - 1] : Color.FromArgb(Settings.DefaultColor);
        }

        private void DrawEntity(Graphics g, CADMatrix m, CADEntity entity, Pen pen, Brush brush)
        {
            switch (entity)
            {
                case CADLine line:
                    g.DrawLine(pen, Map(m, line.Point1), Map(m, line.Point2));
                    break;
                case CADPolyLine poly when poly.PolyPoints.Count > 1:
                    PointF[] points = poly.PolyPoints.Select(p => Map(m, p)).ToArray();
                    if (poly.Closed)
                        g.DrawPolygon(pen, points);
                    else
                        g.DrawLines(pen, points);
                    break;
                case CADCircle circle:
                    int parts = Math.Max(3, image.NumberOfPartsInCircle);
                    g.DrawPolygon(pen, Enumerable.Range(0, parts).Select(i => Map(m, new DPoint(
                        circle.Point.X + circle.Radius * Math.Cos(2 * Math.PI * i / parts),
                        circle.Point.Y + circle.Radius * Math.Sin(2 * Math.PI * i / parts), 0))).ToArray());
                    break;
                case CADText text when text.Text.Length > 0 && text.Height * m.Length >= 1:
                    using (var font = new Font(FontFamily.GenericSansSerif, (float)(text.Height * m.Length), GraphicsUnit.Pixel))
                    {
                        // The insertion point is the left end of the base line.
                        float ascent = font.Size * font.FontFamily.GetCellAscent(font.Style) / font.FontFamily.GetEmHeight(font.Style);
                        GraphicsState state = g.Save();
                        PointF at = Map(m, text.Point);
                        g.TranslateTransform(at.X, at.Y);
                        g.RotateTransform(-(float)text.Rotation);
                        g.DrawString(text.Text, font, brush, 0, -ascent, StringFormat.GenericTypographic);
                        g.Restore(state);
                    }
                    break;
                case CADRasterImage raster:
                    if (raster.Picture == null && System.IO.File.Exists(raster.FileName))
                        raster.Picture = CADConverter.ReadPicture(raster.FileName).OfType<CADRasterImage>().First().Picture;
                    if (raster.Picture != null)
                    {
                        PointF topLeft = Map(m, raster.Box.TopLeft), bottomRight = Map(m, raster.Box.BottomRight);
                        g.DrawImage(raster.Picture, topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
                    }
                    break;
            }
        }

        private static PointF Map(CADMatrix m, DPoint point)
        {
            DPoint p = m.AffinePtXMat(point);
            return new PointF((float)p.X, (float)p.Y);
        }
    }
}
