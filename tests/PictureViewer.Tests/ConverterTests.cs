/*
 * Checks the converter view models against real files. Each test draws its pictures with
 * ImageMagick into a temp folder that belongs to that test instance, adds them to a view model and
 * runs a task. A task runs either at once through OnExecute, or in the background through
 * StartSingleTask followed by WaitDone. The test then reads what was written to the "out" folder.
 * xUnit builds a new instance for every test, so no test sees another's files, and Dispose deletes
 * the whole folder. Tests that pass the VIP gate set a VIP user on AppManager.Current.Account and
 * put back null in finally. The OCR and translation tests first start the outside-services
 * process, which points the tools at its URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ImageMagick;
using ImageMagick.Drawing;
using iTextSharp.text.pdf;
using PictureViewer.Converter.Enums;
using PictureViewer.Converter.Models;
using PictureViewer.Converter.Tools;
using PictureViewer.Converter.ViewModel;
using PictureViewer.Tool.Help;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Xunit;

namespace PictureViewer.Tests
{
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps each test's files apart. The "out" folder made in the
        /// constructor starts empty, which is what lets a test assert that nothing at all was
        /// written there.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "pv-convert-" + Guid.NewGuid().ToString("N"));
        private readonly string _out;

        public ConverterTests()
        {
            _out = Directory.CreateDirectory(Path.Combine(_dir, "out")).FullName;
        }

        /// <summary>
        /// The recursive delete removes the out folder and every generated picture along with the
        /// root.
        /// </summary>
        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// With no text, this writes a flat steel-blue picture of the given size. With text, it
        /// writes the fixed 480 x 160 text picture and ignores width and height. Magick.NET picks
        /// the file format from the extension of name, so "a.png" is written as PNG.
        /// </summary>
        private string Picture(string name, uint width = 120, uint height = 80, string text = null)
        {
            var path = Path.Combine(_dir, name);
            using var image = text == null ? new MagickImage(MagickColors.SteelBlue, width, height) : TextPicture(text);
            image.Write(path);
            return path;
        }

        /// <summary>
        /// Black text (lines split by \n) drawn on white, no text in the metadata.
        /// </summary>
        private static MagickImage TextPicture(string text)
        {
            var image = new MagickImage(MagickColors.White, 480, 160);
            // The font is loaded from a fixed file path, and the text starts 20 pixels from the
            // left edge at a y of 50, at 32 points.
            new Drawables().Font("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf").FontPointSize(32).FillColor(MagickColors.Black).Text(20, 50, text).Draw(image);
            return image;
        }

        private static void WaitDone(BaseModel model)
        {
            // The loop polls 600 times at 100 ms, so it gives up after about 60 seconds. It also
            // stops on ExecuteFailed, so a failure reaches the assert at once instead of waiting
            // out the timeout. The assert then fails on either a failure or a timeout.
            for (int i = 0; i < 600 && model.TaskState != TaskState.ExecuteSucceed && model.TaskState != TaskState.ExecuteFailed; i++) Thread.Sleep(100);
            Assert.Equal(TaskState.ExecuteSucceed, model.TaskState);
        }

        [Fact]
        public void FormatConversionWritesTheChosenFormat_ASecondRunGetsANewName()
        {
            var vm = new FormatConversionViewModel { CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out, SelectConvertSuffix = ConvertSuffix.JPG };
            vm.AddFile(Picture("a.png"));
            var model = vm.FormatConversionModels.Single();

            // StartSingleTask returns before the file is written, which is why WaitDone is needed
            // before SaveFilePath is read.
            vm.StartSingleTask(model);
            WaitDone(model);
            var first = model.SaveFilePath;
            Assert.Equal(Path.Combine(_out, "a.jpg"), first);
            // MagickImageInfo reads the file's header, so this checks the encoding actually
            // written and not just the ".jpg" extension.
            Assert.Equal(MagickFormat.Jpeg, new MagickImageInfo(first).Format);
            var firstBytes = File.ReadAllBytes(first);

            // A second run of the same model must not overwrite the first file. It gets the next
            // free name, a(1).jpg, and a.jpg keeps its bytes.
            vm.OnExecute(model);
            Assert.Equal(Path.Combine(_out, "a(1).jpg"), model.SaveFilePath);
            Assert.Equal(firstBytes, File.ReadAllBytes(first));
        }

        [Fact]
        public void FormatConversionWritesTheChosenQuality()
        {
            var vm = new FormatConversionViewModel { CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out, SelectConvertSuffix = ConvertSuffix.JPG };
            var path = Path.Combine(_dir, "q.png");
            // The "plasma:" source is noisy, so the JPEG size follows the quality setting closely.
            // A flat colour would compress to almost the same size at every level.
            using (var image = new MagickImage("plasma:", new MagickReadSettings { Width = 400, Height = 300 })) image.Write(path);
            vm.AddFile(path);
            var model = vm.FormatConversionModels.Single();

            // Each quality entry is selected in turn and the same model is run again, recording
            // the size of the file written. ToArray forces the runs in list order. The assert
            // needs at least three entries, with the first three strictly falling in size.
            var sizes = vm.ImageQualityModels.Select(quality =>
            {
                vm.SelectImageQualityModel = quality;
                vm.OnExecute(model);
                return new FileInfo(model.SaveFilePath).Length;
            }).ToArray();
            Assert.True(sizes[0] > sizes[1] && sizes[1] > sizes[2], string.Join(", ", sizes));
        }

        [Fact]
        public void CompressWritesASmallerFileWithEachMode()
        {
            var path = Path.Combine(_dir, "big.png");
            // A 2000 x 1500 plasma PNG is large enough for every compression mode to produce a
            // smaller file.
            using (var image = new MagickImage("plasma:", new MagickReadSettings { Width = 2000, Height = 1500 })) image.Write(path);
            var vm = new CompressViewModel();
            vm.AddFile(path);
            var model = vm.CompressModels.Single();
            // For every mode, OnExecute runs synchronously, so the state can be checked at once.
            // The output must be smaller than the source, and the source must still exist
            // afterwards.
            foreach (var mode in vm.CompressionTypeModels)
            {
                vm.SelectCompressionType = mode;
                vm.OnExecute(model);
                Assert.Equal(TaskState.ExecuteSucceed, model.TaskState);
                Assert.True(new FileInfo(model.SaveFilePath).Length < new FileInfo(path).Length, mode.CompressionType.ToString());
                Assert.True(File.Exists(path));
            }
        }

        [Fact]
        public void ResizeByPercentageAndBySize()
        {
            var vm = new ResizeViewModel { CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out };
            vm.AddFile(Picture("r.png", 200, 100));
            var model = vm.ResizeModels.Single();

            // A slider value of 50 means 50 percent, so the 200 x 100 picture becomes 100 x 50.
            vm.SliderValue = 50;
            vm.OnExecute(model);
            using (var half = new MagickImage(model.SaveFilePath)) Assert.Equal((100u, 50u), (half.Width, half.Height));
            // This file is added after the slider was set. It must still get 50 percent, so the
            // setting applies to files added later and not only to files already in the list.
            vm.AddFile(Picture("late.png", 200, 100));
            var late = vm.ResizeModels.Last();
            vm.OnExecute(late);
            using (var lateHalf = new MagickImage(late.SaveFilePath)) Assert.Equal((100u, 50u), (lateHalf.Width, lateHalf.Height));

            // SpecifySize uses CustomWidth and CustomHeight as given. 30 x 40 from a 200 x 100
            // source shows that the aspect ratio is not kept.
            vm.SelectResizeTypeModel = vm.ResizeTypeModels.Single(m => m.ResizeType == ResizeTypeEnum.SpecifySize);
            vm.CustomWidth = 30;
            vm.CustomHeight = 40;
            vm.OnExecute(model);
            using (var sized = new MagickImage(model.SaveFilePath)) Assert.Equal((30u, 40u), (sized.Width, sized.Height));
        }

        [Fact]
        public void ResizedGifKeepsAPartialFrameInPlace()
        {
            // The second frame stores only a 20 x 20 change at the bottom-right corner.
            var path = Path.Combine(_dir, "anim.gif");
            using (var frames = new MagickImageCollection())
            {
                frames.Add(new MagickImage(MagickColors.Red, 100, 100));
                // The page offset of (80, 80) places the 20 x 20 blue patch at the bottom-right
                // corner of the 100 x 100 canvas.
                frames.Add(new MagickImage(MagickColors.Blue, 20, 20) { Page = new MagickGeometry(80, 80, 20, 20) });
                frames.Write(path);
            }
            var vm = new ResizeViewModel { CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out, SliderValue = 50 };
            vm.AddFile(path);
            var model = vm.ResizeModels.Single();

            vm.OnExecute(model);
            using var resized = new MagickImageCollection(model.SaveFilePath);
            // Coalesce rebuilds every frame as a full canvas. Frame 1 comes out 50 x 50 with the
            // patch in place only if the resize scaled both the page offset and the pixels.
            resized.Coalesce();
            Assert.Equal((50u, 50u), (resized[1].Width, resized[1].Height));
            using var pixels = resized[1].GetPixels();
            // At 50 percent the patch should cover 40 to 49 on both axes. Pixel (45, 45) lies
            // inside it, and (30, 30) lies outside it, showing frame 0's red.
            Assert.Equal(MagickColors.Blue, pixels.GetPixel(45, 45).ToColor());
            Assert.Equal(MagickColors.Red, pixels.GetPixel(30, 30).ToColor());
        }

        [Fact]
        public void RenameNumbersABatch_CopiesToAFolder_MovesBesideTheSource()
        {
            // StartingNumber and NumberInterval are strings. Starting at 1 and stepping by 2 gives
            // pic1, pic3 and pic5. One OnExecute on the first model renames the whole batch.
            var vm = new RenameViewModel { NamePrefix = "pic", StartingNumber = "1", NumberInterval = "2", CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out };
            var sources = new[] { Picture("x.png"), Picture("y.png"), Picture("z.png") };
            foreach (var source in sources) vm.AddFile(source);

            vm.OnExecute(vm.RenameModels.First());
            Assert.Equal(new[] { "pic1.png", "pic3.png", "pic5.png" }, Directory.GetFiles(_out).Select(Path.GetFileName).OrderBy(n => n));
            // With a custom folder, the rename copies: every source file is still there.
            Assert.All(sources, s => Assert.True(File.Exists(s)));

            // With SourceFile as the folder type, the rename moves instead. The sources are gone
            // and the new names sit beside them in the temp root, where GetFiles lists files only
            // and skips the out folder.
            vm.CurrentSaveFolderType = SaveFolderEnum.SourceFile;
            vm.NamePrefix = "moved";
            vm.OnExecute(vm.RenameModels.First());
            Assert.All(sources, s => Assert.False(File.Exists(s)));
            Assert.Equal(new[] { "moved1.png", "moved3.png", "moved5.png" }, Directory.GetFiles(_dir).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void RenameBatchStopsAtATakenNameAndMarksThatFileFailed()
        {
            // The file pic3.png already exists, so it blocks the name meant for the second
            // picture.
            File.WriteAllText(Path.Combine(_out, "pic3.png"), "taken");
            var vm = new RenameViewModel { NamePrefix = "pic", StartingNumber = "1", NumberInterval = "2", CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out };
            foreach (var name in new[] { "x.png", "y.png", "z.png" }) vm.AddFile(Picture(name));

            vm.OnExecute(vm.RenameModels.First());
            // The first file succeeds, the second fails on the taken name, and the third stays
            // Waiting. The batch stops at the clash instead of skipping past it.
            Assert.Equal(new[] { TaskState.ExecuteSucceed, TaskState.ExecuteFailed, TaskState.Waiting }, vm.RenameModels.Select(m => m.TaskState).ToArray());
        }

        [Fact]
        public void ImagesToPdfOnePerPictureAndOneMerged()
        {
            var vm = new ToPdfViewModel { CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out };
            vm.AddFile(Picture("p1.png", 200, 100));
            vm.AddFile(Picture("p2.png", 150, 300));
            // A photo taken turned: EXIF orientation 6 says turn it 90° to show it upright.
            var photo = Path.Combine(_dir, "photo.jpg");
            using (var image = new MagickImage(MagickColors.Orange, 200, 100))
            {
                var exif = new ExifProfile();
                exif.SetValue(ExifTag.Orientation, (ushort)6);
                image.SetProfile(exif);
                // The orientation is set both in the EXIF profile and on the image, so that the
                // written JPEG carries it.
                image.Orientation = OrientationType.RightTop;
                image.Write(photo);
            }
            vm.AddFile(photo);

            // In the default mode each model is its own task and gives its own one-page PDF. All
            // tasks are started before any is awaited.
            foreach (var model in vm.ToPdfModels) vm.StartSingleTask(model);
            foreach (var model in vm.ToPdfModels) WaitDone(model);
            var pages = vm.ToPdfModels.Select(m => new PdfReader(m.SaveFilePath)).ToList();
            Assert.All(pages, reader => Assert.Equal(1, reader.NumberOfPages));
            // The page size in points equals the pixel size, so 200 x 100 pixels give a 200 x 100
            // page.
            Assert.Equal((200f, 100f), (pages[0].GetPageSize(1).Width, pages[0].GetPageSize(1).Height));
            // The photo's 200 x 100 pixels become a 100 x 200 page, which shows that the EXIF turn
            // was applied.
            Assert.Equal((100f, 200f), (pages[2].GetPageSize(1).Width, pages[2].GetPageSize(1).Height));

            vm.SelectConversionType = vm.ConversionTypeModels.Single(m => m.ConversionMode == ConversionModeEnum.MergeIntoOne);
            AppManager.Current.Account.SetUser(new User { Id = "test", IsVip = true });
            // In merge mode, StartAllTask only runs for a VIP user (see the next test). The merged
            // file is read straight after it returns, with no wait.
            try { vm.StartAllTask(); }
            finally { AppManager.Current.Account.SetUser(null); }
            // The merged PDF's path is stored on the first model, and the file is named after the
            // first picture, p1.
            var merged = vm.ToPdfModels.First().SaveFilePath;
            Assert.Equal(Path.Combine(_out, "p1_3个文件合并.pdf"), merged);
            var mergedReader = new PdfReader(merged);
            Assert.Equal(3, mergedReader.NumberOfPages);
            // Page 3, the turned photo, keeps its 100 x 200 size inside the merged file.
            Assert.Equal((100f, 200f), (mergedReader.GetPageSize(3).Width, mergedReader.GetPageSize(3).Height));
        }

        [Fact]
        public void StartAllForANonVipUserRunsNothingAndAsksForVip()
        {
            string asked = null;
            // The handler records only the menu argument, which is expected to be "VIP".
            Action<string, string> ask = (menu, function) => asked = menu;
            Main.OpenIntegralAction += ask;
            try
            {
                var vm = new FormatConversionViewModel { CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out, SelectConvertSuffix = ConvertSuffix.BMP };
                vm.AddFile(Picture("v.png"));
                vm.StartAllTask();
                // The half-second sleep gives any background run time to start. The empty out
                // folder and the Waiting state then show that nothing ran.
                Thread.Sleep(500);
                Assert.Equal("VIP", asked);
                Assert.Empty(Directory.GetFiles(_out));
                Assert.Equal(TaskState.Waiting, vm.FormatConversionModels.Single().TaskState);
            }
            finally
            {
                // Unsubscribing stops later raises of the event from writing into this test's
                // variable.
                Main.OpenIntegralAction -= ask;
            }
        }

        [Fact]
        public void ImageToWordAndTxtWriteTheRecognisedText()
        {
            // The server must start before the view model is used, because its constructor sets
            // the OUTSIDE_SERVICES_URL environment variable.
            using var server = new OutsideServicesProgram();
            var vm = new ToWordViewModel { CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out };
            AppManager.Current.Account.SetUser(new User { Id = "test", IsVip = true });
            // StartAllTask is called before any file is added, with the user reset to null in
            // finally.
            try { vm.StartAllTask(); }
            finally { AppManager.Current.Account.SetUser(null); }
            vm.AddFile(Picture("w1.png", text: "Hello one"));
            vm.AddFile(Picture("w2.png", text: "Second picture"));

            vm.SelectToWordEnum = ToWordEnum.TXT;
            // One OnExecute writes a single file for all the pictures. The file is named after the
            // first picture with a suffix, and each picture's text is joined with \r\n.
            vm.OnExecute(vm.ToWordModels.First());
            Assert.Equal("Hello one\r\nSecond picture", File.ReadAllText(Path.Combine(_out, "w1_等2个文件.txt")));

            vm.SelectToWordEnum = ToWordEnum.WORD;
            vm.OnExecute(vm.ToWordModels.First());
            var doc = File.ReadAllText(Path.Combine(_out, "w1_等2个文件.doc"));
            // The WORD choice writes RTF text into the .doc file, with pictures separated by \par.
            Assert.StartsWith(@"{\rtf1", doc);
            Assert.Contains(@"Hello one\par Second picture", doc);

            // A picture that cannot be read is not recognised, so it is the one that fails.
            var broken = Path.Combine(_dir, "w3.png");
            File.WriteAllText(broken, "not a picture");
            vm.AddFile(broken);
            // The run still covers every file. The two readable pictures succeed, and only the
            // broken one is marked failed.
            vm.OnExecute(vm.ToWordModels.First());
            Assert.Equal(new[] { TaskState.ExecuteSucceed, TaskState.ExecuteSucceed, TaskState.ExecuteFailed }, vm.ToWordModels.Select(m => m.TaskState).ToArray());
        }

        [Fact]
        public void OcrWindowPictureComesBackAsItsTwoLines()
        {
            using var server = new OutsideServicesProgram();
            using var image = TextPicture("Hello World\nPicture 2026");

            // As OcrWindowViewModel.StartOcr sends the shown bitmap: its pixels only, as PNG.
            image.Strip();
            // The "paragraph" option is sent as true. A code of 0 and both lines joined by \r\n
            // are expected.
            Assert.True(BaiduOCRInterfaceTool.RequestToOCRInterface(image.ToByteArray(MagickFormat.Png), new Dictionary<string, object> { { "paragraph", true } }, out var text, out var code));
            Assert.Equal(0, code);
            Assert.Equal("Hello World\r\nPicture 2026", text);
        }

        [Fact]
        public void TranslateWritesTheTranslatedText()
        {
            using var server = new OutsideServicesProgram();
            var vm = new TranslateViewModel { CurrentSaveFolderType = SaveFolderEnum.Custom, SaveCustomPath = _out };
            vm.AddFile(Picture("t.png", text: "Good morning"));
            // Outside the app each entry shows its text key.
            Assert.Equal(TranslateLanguage.el, vm.ToLanguage.Single(l => l.LanguageDesc == "Translation_Greek").Language);
            Assert.Equal(TranslateLanguage.en, vm.ToLanguage.Single(l => l.LanguageDesc == "Translation_English").Language);
            // German is selected as the target language. The expected output is the recognised
            // text after the marker "[de]", written to the picture's name with a .txt extension.
            vm.SelectToLanguageModel = vm.ToLanguage.Single(l => l.Language == TranslateLanguage.de);

            var model = vm.TranslateModels.Single();
            vm.StartSingleTask(model);
            WaitDone(model);
            Assert.Equal("[de] Good morning", File.ReadAllText(Path.Combine(_out, "t.txt")));
        }
    }
}
