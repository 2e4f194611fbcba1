/*
 * Geometry helpers for drawing annotations: the area and perimeter of a CAD point outline via
 * NetTopologySuite, a font scaled to fit text into a box, and the integer bounding box of a point
 * list. CalculateAreaPerimeter returns its numbers as strings rounded to two decimals, and returns
 * two empty strings on any failure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NetTopologySuite;
using NetTopologySuite.Geometries;

namespace PictureViewer.Helper
{
    public class RegionAreaHelper
    {
        public static Tuple<string, string> CalculateAreaPerimeter(CADImport.CADCollection<CADImport.DPoint> dPoints)
        {
            try
            {
                // Fewer than two points gives empty strings. So does any exception from building
                // the polygon, such as two distinct points, which close to three coordinates; a
                // ring needs at least four.
                if (dPoints.Count() > 1)
                {
                    // SRID 4326 is only a tag on the geometry; Area and Length are still planar,
                    // in the points' own units.
                    GeometryFactory factory = NtsGeometryServices.Instance.CreateGeometryFactory(4326);
                    List<Coordinate> coordinates = dPoints.Select(dPoint => new Coordinate(dPoint.X, dPoint.Y)).ToList();
                    // Closes the ring by repeating the first point, since a polygon shell must
                    // start and end on the same coordinate.
                    if (dPoints.First() != dPoints.Last())
                    {
                        CADImport.DPoint first = dPoints.First();
                        coordinates.Add(new Coordinate(first.X, first.Y));
                    }
                    Polygon polygon = factory.CreatePolygon(coordinates.ToArray());
                    // ToString uses the current culture, so the decimal separator depends on it.
                    return new Tuple<string, string>(Math.Round(polygon.Area, 2).ToString(), Math.Round(polygon.Length, 2).ToString());
                }
            }
            catch (Exception)
            {
            }
            return new Tuple<string, string>("", "");
        }

        public static Font CalculateFontSize(Graphics g, string longString, Size size, Font preferredFont)
        {
            SizeF measured = g.MeasureString(longString, preferredFont);
            // Scales by the tighter of the two ratios and then halves. Text measured at 200x20
            // with size 10, fitted to a 100x40 box, gives ratios 2 and 0.5, so 10 * 0.5 / 2 = 2.5.
            float heightRatio = size.Height / measured.Height;
            float widthRatio = size.Width / measured.Width;
            float ratio = heightRatio < widthRatio ? heightRatio : widthRatio;
            float fontSize = preferredFont.Size * ratio;
            // Returns a new Font, which the caller owns and disposes.
            return new Font(preferredFont.FontFamily, fontSize / 2f);
        }

        public static Rectangle GetBoundingRectangle(List<PointF> points)
        {
            if (points.Count == 0)
            {
                return Rectangle.Empty;
            }
            float minX = points[0].X;
            float minY = points[0].Y;
            float maxX = points[0].X;
            float maxY = points[0].Y;
            foreach (PointF point in points)
            {
                if (point.X < minX)
                {
                    minX = point.X;
                }
                if (point.Y < minY)
                {
                    minY = point.Y;
                }
                if (point.X > maxX)
                {
                    maxX = point.X;
                }
                if (point.Y > maxY)
                {
                    maxY = point.Y;
                }
            }
            // Rectangle.Round rounds position and size separately. Points (0.4, 0) and (2.6, 1)
            // give X 0 and width round(2.2) = 2.
            return Rectangle.Round(new RectangleF(minX, minY, maxX - minX, maxY - minY));
        }
    }
}
