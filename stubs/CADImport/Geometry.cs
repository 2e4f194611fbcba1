// Plain stand-in for the commercial CAD library CADImport (CAD .NET): points, rectangles,
// matrices and collections of a drawing.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CADImport
{
    /// <summary>A point in drawing units.</summary>
    public struct DPoint
    {
        public double X;
        public double Y;
        public double Z;

        public DPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static DPoint operator +(DPoint a, DPoint b) => new DPoint(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static DPoint operator -(DPoint a, DPoint b) => new DPoint(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(DPoint a, DPoint b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(DPoint a, DPoint b) => !(a == b);
        public override bool Equals(object obj) => obj is DPoint p && p == this;
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
    }

    /// <summary>
    /// A rectangle between two corners. In a drawing TopLeft holds the larger Y (the Y axis points
    /// up); a rectangle made from a screen rectangle keeps the screen's corners.
    /// </summary>
    public struct DRect
    {
        public DPoint TopLeft;
        public DPoint BottomRight;

        public DRect(double left, double top, double right, double bottom)
        {
            TopLeft = new DPoint(left, top, 0);
            BottomRight = new DPoint(right, bottom, 0);
        }

        public double Left => TopLeft.X;
        public double Top => TopLeft.Y;
        public double Right => BottomRight.X;
        public double Bottom => BottomRight.Y;
        public double Width => Math.Abs(Right - Left);
        public double Height => Math.Abs(Top - Bottom);
        public DPoint Center => new DPoint((Left + Right) / 2, (Top + Bottom) / 2, (TopLeft.Z + BottomRight.Z) / 2);

        /// <summary>Grows the rectangle by dx on the left and right and by dy on the top and bottom.</summary>
        public void Inflate(double dx, double dy)
        {
            double sy = Top >= Bottom ? 1 : -1;
            TopLeft = new DPoint(Left - dx, Top + sy * dy, TopLeft.Z);
            BottomRight = new DPoint(Right + dx, Bottom - sy * dy, BottomRight.Z);
        }

        public void Offset(double dx, double dy, double dz)
        {
            DPoint d = new DPoint(dx, dy, dz);
            TopLeft += d;
            BottomRight += d;
        }

        public static explicit operator DRect(Rectangle rect) => new DRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
    }

    /// <summary>
    /// Maps drawing points to device points: each axis is scaled, then offset (no rotation or
    /// shear, which this stand-in never needs).
    /// </summary>
    public class CADMatrix : ICloneable
    {
        private DPoint scale = new DPoint(1, 1, 1);
        private DPoint offset;

        /// <summary>This matrix followed by a scaling.</summary>
        public CADMatrix Scale(DPoint factor)
        {
            return new CADMatrix
            {
                scale = new DPoint(scale.X * factor.X, scale.Y * factor.Y, scale.Z * factor.Z),
                offset = new DPoint(offset.X * factor.X, offset.Y * factor.Y, offset.Z * factor.Z)
            };
        }

        public DPoint AffinePtXMat(DPoint point)
        {
            return new DPoint(point.X * scale.X + offset.X, point.Y * scale.Y + offset.Y, point.Z * scale.Z + offset.Z);
        }

        /// <summary>The drawing point that maps to the given device point.</summary>
        internal DPoint Inverse(DPoint point)
        {
            return new DPoint((point.X - offset.X) / scale.X, (point.Y - offset.Y) / scale.Y, 0);
        }

        /// <summary>The drawing-to-device factor of lengths (radii, text heights).</summary>
        internal double Length => Math.Abs(scale.X);

        /// <summary>Moves the matrix's output by the given offset.</summary>
        public static void MatOffset(CADMatrix matrix, DPoint delta)
        {
            matrix.offset += delta;
        }

        public object Clone() => MemberwiseClone();
    }

    public class CADCollection<T> : List<T>
    {
    }
}
