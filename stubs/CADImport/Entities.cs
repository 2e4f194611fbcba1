// Plain stand-in for the commercial CAD library CADImport (CAD .NET): the entities it reads from
// an ASCII DXF (LINE, LWPOLYLINE, CIRCLE, TEXT) and the picture a raster image is loaded as.
using System.Collections.Generic;
using System.Linq;

namespace CADImport
{
    public abstract class CADEntity
    {
        /// <summary>AutoCAD colour index (DXF group 62); 0 or 256 draw in the default colour.</summary>
        internal int ColorIndex;
        /// <summary>Line weight in hundredths of a millimetre (DXF group 370); negative is the default.</summary>
        internal int LineWeight = -1;
        internal string Layer = "0";

        /// <summary>The entity's bounding box in drawing units.</summary>
        public abstract DRect Box { get; }

        internal static DRect BoxOf(IEnumerable<DPoint> points)
        {
            DPoint[] p = points.ToArray();
            if (p.Length == 0)
                return new DRect();
            return new DRect(p.Min(x => x.X), p.Max(x => x.Y), p.Max(x => x.X), p.Min(x => x.Y));
        }
    }

    internal class CADLine : CADEntity
    {
        public DPoint Point1;
        public DPoint Point2;
        public override DRect Box => BoxOf(new[] { Point1, Point2 });
    }

    public class CADPolyLine : CADEntity
    {
        public CADCollection<DPoint> PolyPoints { get; } = new CADCollection<DPoint>();
        public bool Closed { get; set; }
        public override DRect Box => BoxOf(PolyPoints);
    }

    internal class CADCircle : CADEntity
    {
        public DPoint Point;
        public double Radius;
        public override DRect Box => new DRect(Point.X - Radius, Point.Y + Radius, Point.X + Radius, Point.Y - Radius);
    }

    internal class CADText : CADEntity
    {
        /// <summary>The left end of the text's base line.</summary>
        public DPoint Point;
        public double Height;
        /// <summary>Degrees, counter-clockwise.</summary>
        public double Rotation;
        public string Text = "";
        // The width is estimated (0.6 of the height a character) when no font is at hand.
        public override DRect Box => new DRect(Point.X, Point.Y + Height, Point.X + Height * 0.6 * Text.Length, Point.Y);
    }

    /// <summary>A raster picture placed in the drawing (DXF IMAGE), one unit a pixel when loaded from a picture file.</summary>
    internal class CADRasterImage : CADEntity
    {
        /// <summary>The picture's lower-left corner.</summary>
        public DPoint Point;
        public double Width;
        public double Height;
        public int PixelWidth;
        public int PixelHeight;
        public string FileName;
        public System.Drawing.Image Picture;
        public override DRect Box => new DRect(Point.X, Point.Y + Height, Point.X + Width, Point.Y);
    }
}
