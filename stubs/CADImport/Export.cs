// Plain stand-in for the commercial CAD library CADImport (CAD .NET): writes a loaded drawing as
// DXF, "DWG" (the same DXF text), PDF and SVG.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using iTextSharp.text.pdf;

namespace CADImport.Export.DirectCADtoDXF
{
    /// <summary>
    /// Writes an ASCII DXF of the drawing's LINE, POLYLINE (the R12 form, read back like
    /// LWPOLYLINE), CIRCLE, TEXT and IMAGE entities. IMAGE dates from R14; it is written whatever
    /// the version, being the one way a DXF holds a picture, with its IMAGEDEF naming the file.
    /// </summary>
    public class CADtoDXF
    {
        private readonly CADImage image;

        public CADtoDXF(CADImage image)
        {
            this.image = image;
        }

        public DWGVersion Version { get; set; } = DWGVersion.R12;

        public void SaveToFile(string fileName)
        {
            using (var writer = new StreamWriter(fileName, false, new UTF8Encoding(false)) { NewLine = "\r\n" })
            {
                Write(writer);
            }
        }

        private void Write(TextWriter w)
        {
            void Pair(int code, object value)
            {
                w.WriteLine(code);
                w.WriteLine(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            void Point(int code, DPoint p)
            {
                Pair(code, p.X);
                Pair(code + 10, p.Y);
                Pair(code + 20, p.Z);
            }
            // The stub writes only a HEADER holding $ACADVER, the ENTITIES section and, when there
            // are pictures, an OBJECTS section. It writes no TABLES or BLOCKS sections, unlike the
            // library's DXF writer, which writes those sections too.
            Pair(0, "SECTION");
            Pair(2, "HEADER");
            Pair(9, "$ACADVER");
            // Every Version other than R12 is labelled AC1012, the R13 code, and the entities
            // below are written the same way whatever the label. The library's writer instead lays
            // the file out for the version chosen.
            Pair(1, Version == DWGVersion.R12 ? "AC1009" : "AC1012");
            Pair(0, "ENDSEC");
            Pair(0, "SECTION");
            Pair(2, "ENTITIES");
            var rasters = new List<CADRasterImage>();
            foreach (CADEntity entity in image.Entities)
            {
                string type = entity is CADLine ? "LINE" : entity is CADPolyLine ? "POLYLINE" : entity is CADCircle ? "CIRCLE"
                    : entity is CADText ? "TEXT" : "IMAGE";
                Pair(0, type);
                Pair(8, entity.Layer);
                if (entity.ColorIndex != 0)
                    Pair(62, entity.ColorIndex);
                switch (entity)
                {
                    case CADLine line:
                        Point(10, line.Point1);
                        Point(11, line.Point2);
                        break;
                    case CADPolyLine poly:
                        Pair(66, 1);
                        Point(10, new DPoint());
                        Pair(70, poly.Closed ? 1 : 0);
                        foreach (DPoint p in poly.PolyPoints)
                        {
                            Pair(0, "VERTEX");
                            Pair(8, entity.Layer);
                            Point(10, p);
                        }
                        Pair(0, "SEQEND");
                        Pair(8, entity.Layer);
                        break;
                    case CADCircle circle:
                        Point(10, circle.Point);
                        Pair(40, circle.Radius);
                        break;
                    case CADText text:
                        Point(10, text.Point);
                        Pair(40, text.Height);
                        Pair(1, text.Text);
                        Pair(50, text.Rotation);
                        break;
                    case CADRasterImage raster:
                        // u and v are one pixel's width and height in drawing units.
                        Point(10, raster.Point);
                        Point(11, new DPoint(raster.Width / raster.PixelWidth, 0, 0));
                        Point(12, new DPoint(0, raster.Height / raster.PixelHeight, 0));
                        Pair(13, raster.PixelWidth);
                        Pair(23, raster.PixelHeight);
                        Pair(340, (0x100 + rasters.Count).ToString("X"));
                        rasters.Add(raster);
                        break;
                }
            }
            Pair(0, "ENDSEC");
            if (rasters.Count > 0)
            {
                Pair(0, "SECTION");
                Pair(2, "OBJECTS");
                for (int i = 0; i < rasters.Count; i++)
                {
                    Pair(0, "IMAGEDEF");
                    Pair(5, (0x100 + i).ToString("X"));
                    Pair(1, rasters[i].FileName);
                    Pair(10, rasters[i].PixelWidth);
                    Pair(20, rasters[i].PixelHeight);
                }
                Pair(0, "ENDSEC");
            }
            Pair(0, "EOF");
        }
    }
}

namespace CADImport.Export
{
    using CADImport.Export.DirectCADtoDXF;

    public static class CADtoDWG
    {
        /// <summary>
        /// DWG is a closed binary format: this stand-in writes the same drawing as DXF text under
        /// the .dwg name, the simplest file that holds it. CADEditorControl.LoadFile reads it back.
        /// </summary>
        public static void SaveAsDWG(CADImage image, string fileName)
        {
            new CADtoDXF(image).SaveToFile(fileName);
        }
    }

    /// <summary>Writes the drawing on one PDF page whose longer side is 842 points (as A4's).</summary>
    public class CADToPDF : IDisposable
    {
        private readonly CADImage image;

        public CADToPDF(CADImage image)
        {
            this.image = image;
        }

        public void SaveToFile(string fileName)
        {
            DRect extents = image.Extents;
            double k = 842 / Math.Max(Math.Max(extents.Width, extents.Height), 1e-9);
            var page = new iTextSharp.text.Rectangle((float)Math.Max(1, extents.Width * k), (float)Math.Max(1, extents.Height * k));
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                var document = new iTextSharp.text.Document(page, 0, 0, 0, 0);
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                PdfContentByte cb = writer.DirectContent;
                BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
                // PDF's Y axis points up like the drawing's, so a point is only scaled and moved.
                float X(DPoint p) => (float)((p.X - extents.Left) * k);
                float Y(DPoint p) => (float)((p.Y - extents.Bottom) * k);
                foreach (CADEntity entity in image.Entities)
                {
                    Color color = image.Painter.ColorOf(entity);
                    cb.SetRgbColorStroke(color.R, color.G, color.B);
                    cb.SetRgbColorFill(color.R, color.G, color.B);
                    switch (entity)
                    {
                        case CADLine line:
                            cb.MoveTo(X(line.Point1), Y(line.Point1));
                            cb.LineTo(X(line.Point2), Y(line.Point2));
                            cb.Stroke();
                            break;
                        case CADPolyLine poly when poly.PolyPoints.Count > 1:
                            cb.MoveTo(X(poly.PolyPoints[0]), Y(poly.PolyPoints[0]));
                            foreach (DPoint p in poly.PolyPoints.Skip(1))
                                cb.LineTo(X(p), Y(p));
                            if (poly.Closed)
                                cb.ClosePathStroke();
                            else
                                cb.Stroke();
                            break;
                        case CADCircle circle:
                            cb.Circle(X(circle.Point), Y(circle.Point), (float)(circle.Radius * k));
                            cb.Stroke();
                            break;
                        case CADText text when text.Text.Length > 0:
                            cb.BeginText();
                            cb.SetFontAndSize(font, (float)(text.Height * k));
                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, text.Text, X(text.Point), Y(text.Point), (float)text.Rotation);
                            cb.EndText();
                            break;
                        case CADRasterImage raster when File.Exists(raster.FileName):
                            var picture = iTextSharp.text.Image.GetInstance(File.ReadAllBytes(raster.FileName));
                            cb.AddImage(picture, (float)(raster.Width * k), 0, 0, (float)(raster.Height * k), X(raster.Point), Y(raster.Point));
                            break;
                    }
                }
                document.Close();
            }
        }

        /// <summary>Nothing is held between calls: SaveToFile closes its file.</summary>
        public void Dispose()
        {
        }
    }
}

namespace CADImport.Export.Formats
{
    /// <summary>Writes the drawing as SVG text, one drawing unit a user unit, Y turned downwards.</summary>
    public class CADtoSVGFrame
    {
        private readonly CADImage image;

        public CADtoSVGFrame(CADImage image)
        {
            this.image = image;
        }

        /// <summary>The stream is left open for its owner.</summary>
        public void SaveToStream(Stream stream)
        {
            DRect e = image.Extents;
            string N(double v) => v.ToString("0.####", CultureInfo.InvariantCulture);
            string X(DPoint p) => N(p.X - e.Left);
            string Y(DPoint p) => N(e.Top - p.Y);
            string Paint(CADEntity entity)
            {
                Color c = image.Painter.ColorOf(entity);
                return $"#{c.R:X2}{c.G:X2}{c.B:X2}";
            }
            var w = new StreamWriter(stream, new UTF8Encoding(false));
            string width = N(Math.Max(e.Width, 1e-4)), height = N(Math.Max(e.Height, 1e-4));
            w.WriteLine($"<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"{width}\" height=\"{height}\" viewBox=\"0 0 {width} {height}\">");
            w.WriteLine($"<g fill=\"none\" stroke-width=\"{N(Math.Max(e.Width, e.Height) / 1000)}\">");
            foreach (CADEntity entity in image.Entities)
            {
                switch (entity)
                {
                    case CADLine line:
                        w.WriteLine($"<line x1=\"{X(line.Point1)}\" y1=\"{Y(line.Point1)}\" x2=\"{X(line.Point2)}\" y2=\"{Y(line.Point2)}\" stroke=\"{Paint(entity)}\"/>");
                        break;
                    case CADPolyLine poly:
                        w.WriteLine($"<{(poly.Closed ? "polygon" : "polyline")} points=\"{string.Join(" ", poly.PolyPoints.Select(p => X(p) + "," + Y(p)))}\" stroke=\"{Paint(entity)}\"/>");
                        break;
                    case CADCircle circle:
                        w.WriteLine($"<circle cx=\"{X(circle.Point)}\" cy=\"{Y(circle.Point)}\" r=\"{N(circle.Radius)}\" stroke=\"{Paint(entity)}\"/>");
                        break;
                    case CADText text:
                        w.WriteLine($"<text x=\"{X(text.Point)}\" y=\"{Y(text.Point)}\" font-size=\"{N(text.Height)}\" font-family=\"sans-serif\" transform=\"rotate({N(-text.Rotation)} {X(text.Point)} {Y(text.Point)})\" fill=\"{Paint(entity)}\">{SecurityElement.Escape(text.Text)}</text>");
                        break;
                    case CADRasterImage raster when raster.FileName != null:
                        w.WriteLine($"<image x=\"{X(raster.Point)}\" y=\"{N(e.Top - raster.Point.Y - raster.Height)}\" width=\"{N(raster.Width)}\" height=\"{N(raster.Height)}\" xlink:href=\"{SecurityElement.Escape(new Uri(raster.FileName).AbsoluteUri)}\"/>");
                        break;
                }
            }
            w.WriteLine("</g>");
            w.WriteLine("</svg>");
            w.Flush();
        }
    }
}
