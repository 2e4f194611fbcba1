// Plain stand-in for the commercial CAD library CADImport (CAD .NET): reads the LINE, LWPOLYLINE
// (and POLYLINE), CIRCLE, TEXT and IMAGE entities of an ASCII DXF, or places a raster picture.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CADImport
{
    public class CADConverter
    {
        /// <summary>A drawing's Y axis points up and the screen's down, so drawing matrices flip Y.</summary>
        public bool IsCrossoverMatrix => true;

        /// <summary>Reads the entities of an ASCII DXF; a file that is not one throws.</summary>
        internal static List<CADEntity> ReadDXF(string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            var pairs = new List<KeyValuePair<int, string>>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                pairs.Add(new KeyValuePair<int, string>(int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture), lines[i + 1]));
            }
            if (!pairs.Any(p => p.Key == 0 && p.Value.Trim() == "EOF"))
            {
                throw new InvalidDataException("Not an ASCII DXF drawing: " + fileName);
            }
            var entities = new List<CADEntity>();
            var imageFiles = new Dictionary<string, string>();
            var imageDefs = new Dictionary<CADRasterImage, string>();
            string section = null;
            for (int i = 0; i < pairs.Count; i++)
            {
                if (pairs[i].Key != 0)
                    continue;
                string type = pairs[i].Value.Trim();
                int end = i + 1;
                while (end < pairs.Count && pairs[end].Key != 0)
                    end++;
                var group = pairs.GetRange(i + 1, end - i - 1);
                if (type == "SECTION")
                    section = Str(group, 2);
                else if (type == "ENDSEC")
                    section = null;
                else if (section == "OBJECTS" && type == "IMAGEDEF")
                    imageFiles[Str(group, 5)] = Str(group, 1);
                else if (section == "ENTITIES" && type == "VERTEX" && entities.LastOrDefault() is CADPolyLine open)
                    open.PolyPoints.Add(Point(group, 10));
                else if (section == "ENTITIES")
                {
                    CADEntity entity = ReadEntity(type, group);
                    if (entity is CADRasterImage raster)
                        imageDefs[raster] = Str(group, 340);
                    if (entity != null)
                    {
                        entity.ColorIndex = (int)Num(group, 62);
                        entity.LineWeight = group.Any(g => g.Key == 370) ? (int)Num(group, 370) : -1;
                        entity.Layer = Str(group, 8) ?? "0";
                        entities.Add(entity);
                    }
                }
            }
            foreach (var def in imageDefs)
            {
                imageFiles.TryGetValue(def.Value ?? "", out def.Key.FileName);
            }
            return entities;
        }

        private static CADEntity ReadEntity(string type, List<KeyValuePair<int, string>> group)
        {
            switch (type)
            {
                case "LINE":
                    return new CADLine { Point1 = Point(group, 10), Point2 = Point(group, 11) };
                case "LWPOLYLINE":
                    var lw = new CADPolyLine { Closed = ((int)Num(group, 70) & 1) == 1 };
                    foreach (var g in group)
                    {
                        if (g.Key == 10)
                            lw.PolyPoints.Add(new DPoint(Parse(g.Value), 0, 0));
                        else if (g.Key == 20 && lw.PolyPoints.Count > 0)
                            lw.PolyPoints[lw.PolyPoints.Count - 1] = new DPoint(lw.PolyPoints.Last().X, Parse(g.Value), 0);
                    }
                    return lw;
                case "POLYLINE":
                    // Its points follow as VERTEX entities, up to SEQEND.
                    return new CADPolyLine { Closed = ((int)Num(group, 70) & 1) == 1 };
                case "CIRCLE":
                    return new CADCircle { Point = Point(group, 10), Radius = Num(group, 40) };
                case "TEXT":
                    return new CADText { Point = Point(group, 10), Height = Num(group, 40), Rotation = Num(group, 50), Text = Str(group, 1) ?? "" };
                case "IMAGE":
                    // The u and v vectors give one pixel's width and height in drawing units.
                    DPoint u = Point(group, 11), v = Point(group, 12);
                    int px = (int)Num(group, 13), py = (int)Num(group, 23);
                    return new CADRasterImage
                    {
                        Point = Point(group, 10),
                        PixelWidth = px,
                        PixelHeight = py,
                        Width = Math.Sqrt(u.X * u.X + u.Y * u.Y) * px,
                        Height = Math.Sqrt(v.X * v.X + v.Y * v.Y) * py
                    };
                default:
                    return null;
            }
        }

        /// <summary>A raster picture becomes a drawing holding just that picture, one unit a pixel.</summary>
        internal static List<CADEntity> ReadPicture(string fileName)
        {
            Bitmap picture;
            using (var stream = File.OpenRead(fileName))
            using (var source = System.Drawing.Image.FromStream(stream))
            {
                picture = new Bitmap(source);
            }
            return new List<CADEntity>
            {
                new CADRasterImage
                {
                    FileName = Path.GetFullPath(fileName),
                    Picture = picture,
                    PixelWidth = picture.Width,
                    PixelHeight = picture.Height,
                    Width = picture.Width,
                    Height = picture.Height
                }
            };
        }

        private static double Parse(string value) => double.Parse(value.Trim(), CultureInfo.InvariantCulture);

        private static string Str(List<KeyValuePair<int, string>> group, int code)
        {
            foreach (var g in group)
            {
                if (g.Key == code)
                    return code == 1 ? g.Value.TrimEnd('\r') : g.Value.Trim();
            }
            return null;
        }

        private static double Num(List<KeyValuePair<int, string>> group, int code)
        {
            string value = Str(group, code);
            return value == null ? 0 : Parse(value);
        }

        private static DPoint Point(List<KeyValuePair<int, string>> group, int code)
        {
            return new DPoint(Num(group, code), Num(group, code + 10), Num(group, code + 20));
        }
    }
}
