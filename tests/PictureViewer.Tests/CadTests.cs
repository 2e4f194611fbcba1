/*
 * Runs the CAD conversion view models and helpers on files written to a unique temp folder, then
 * checks the files they write to its "out" subfolder. Dispose deletes the whole folder, so each
 * test starts empty.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using CADImport;
using ImageMagick;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Helper;
using PictureViewer.Converter.ViewModel;
using PictureViewer.Helper;
using Xunit;

namespace PictureViewer.Tests
{
    public class CadTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "pv-cad-" + Guid.NewGuid().ToString("N"));
        private readonly string _out;

        public CadTests()
        {
            _out = Directory.CreateDirectory(Path.Combine(_dir, "out")).FullName;
        }

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void CadToImageDrawsTheDrawingsLines()
        {
            // A 100 x 100 square and its diagonal, so the middle row crosses three lines.
            var dxf = Path.Combine(_dir, "plan.dxf");
            // Each tuple is (start x, start y, end x, end y).
            var lines = new[] { (0, 0, 100, 0), (100, 0, 100, 100), (100, 100, 0, 100), (0, 100, 0, 0), (0, 0, 100, 100) };
            // Writes a minimal DXF in group code and value pairs: 0 gives the entity type, 8 the
            // layer, 10 and 20 the start point, and 11 and 21 the end point.
            File.WriteAllLines(dxf, new[] { "0", "SECTION", "2", "ENTITIES" }
                .Concat(lines.SelectMany(l => new[] { "0", "LINE", "8", "0", "10", $"{l.Item1}", "20", $"{l.Item2}", "11", $"{l.Item3}", "21", $"{l.Item4}" }))
                .Concat(new[] { "0", "ENDSEC", "0", "EOF" }));
            // A custom save folder plus the Png format; AddFile should create exactly one model
            // for the drawing.
            var vm = new Cad2ImageViewModel { CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out, SelectCadSupportedFormat = "Png" };
            vm.AddFile(dxf);
            var model = vm.Cad2ImageModels.Single();

            vm.OnExecute(model);
            Assert.Equal(TaskState.ExecuteSucceed, model.TaskState);
            // The output keeps the drawing's name with the new extension, inside the custom
            // folder.
            Assert.Equal(Path.Combine(_out, "plan.png"), model.SaveFilePath);
            Assert.Equal(MagickFormat.Png, new MagickImageInfo(model.SaveFilePath).Format);
            using var png = new Bitmap(model.SaveFilePath);
            Assert.True(png.Width > 100 && png.Height > 100);
            // The corner pixel is expected to be white background, not a drawn line.
            Assert.Equal(Color.White.ToArgb(), png.GetPixel(0, 0).ToArgb());
            // The middle row crosses the left edge, the right edge and the diagonal, so at least 3
            // dark pixels are needed; up to 12 allows for lines several pixels wide.
            int dark = Enumerable.Range(0, png.Width).Count(x => png.GetPixel(x, png.Height / 2).GetBrightness() < 0.5);
            Assert.InRange(dark, 3, 12);

            // SVG written over a longer file leaves none of its old bytes.
            var svg = Path.Combine(_out, "plan.svg");
            // Fills the target with 100000 bytes first; the SVG must still end with its closing
            // tag, so none of the old content may be left after it.
            File.WriteAllText(svg, new string('x', 100000));
            using var editor = new CADImport.CADImportControls.CADEditorControl();
            editor.LoadFile(dxf);
            Assert.True(CadHelper.SaveToFile(editor, svg));
            Assert.EndsWith("</svg>", File.ReadAllText(svg).TrimEnd());
        }

        [Fact]
        public void ImageToCadWritesADxfHoldingThePicture()
        {
            var picture = Path.Combine(_dir, "photo.png");
            // A plain 60 x 40 picture.
            using (var image = new MagickImage(MagickColors.SteelBlue, 60, 40)) image.Write(picture);
            var vm = new ToCadViewModel { CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out };
            vm.AddFile(picture);
            var model = vm.ToCadModels.Single();

            vm.OnExecute(model);
            Assert.Equal(TaskState.ExecuteSucceed, model.TaskState);
            Assert.Equal(Path.Combine(_out, "photo.dxf"), model.SaveFilePath);
            var dxf = File.ReadAllLines(model.SaveFilePath);
            Assert.Contains("IMAGE", dxf);
            // One line of the DXF must equal the picture's full path, so the drawing refers to the
            // file instead of embedding it.
            Assert.Contains(picture, dxf);
            Assert.Equal("EOF", dxf.Last());
        }

        [Fact]
        public void MeasuredPolygonGivesItsAreaAndPerimeter()
        {
            // The points of a closed polyline as measuring stores them: the first is not repeated.
            var points = new CADCollection<DPoint> { new DPoint(0, 0, 0), new DPoint(10, 0, 0), new DPoint(10, 5, 0), new DPoint(0, 5, 0) };
            // The closing edge from (0,5) back to (0,0) must be added: area 10 × 5 = 50 and
            // perimeter 2 × (10 + 5) = 30, both returned as strings.
            Assert.Equal(Tuple.Create("50", "30"), RegionAreaHelper.CalculateAreaPerimeter(points));
        }
    }
}
