/*
 * Drives the Baidu and Aliyun image processors against the server started by
 * OutsideServicesProgram, using a small blurred checkerboard PNG sent as base64. Baidu answers are
 * decoded from base64 into an image, while Aliyun answers are URLs that are downloaded. Each
 * result is checked against a property the operation should produce. Bad input and a stopped
 * server are both expected to give null instead of an exception.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using ImageMagick;
using PictureViewer.AIImage.ALIYun;
using PictureViewer.AIImage.Model;
using Xunit;

namespace PictureViewer.Tests
{
    /// <summary>
    /// The server's address is process-wide (OUTSIDE_SERVICES_URL), so these tests run on their own.
    /// </summary>
    [CollectionDefinition("AIImage", DisableParallelization = true)]
    public class AIImageCollection
    {
    }

    /// <summary>
    /// xUnit builds a new instance of this class for each test, so every test starts its own server
    /// through the field initializer and stops it in Dispose.
    /// </summary>
    [Collection("AIImage")]
    public class AIImageTests : IDisposable
    {
        private readonly OutsideServicesProgram _server = new OutsideServicesProgram();
        private readonly MagickImage _picture;

        public AIImageTests()
        {
            // A soft-edged checkerboard, so sharpening, filling and recolouring all change it.
            _picture = new MagickImage("pattern:checkerboard", new MagickReadSettings { Width = 40, Height = 30 });
            _picture.Blur(0, 2);
            _picture.Format = MagickFormat.Png;
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Downloads synchronously and lets Magick.NET detect the format from the bytes.
        /// </summary>
        private static MagickImage Download(string url) => new MagickImage(new WebClient().DownloadData(url));

        [Fact]
        public async Task BaiduEnhancementReturnsTheSharpenedPicture()
        {
            // The processor returns the enhanced picture as base64, which is decoded back into an
            // image here.
            var result = new MagickImage(Convert.FromBase64String(await new BaiDuCloudImageProcessor().EnhanceImageClarity(_picture.ToBase64())));

            var expected = new MagickImage(_picture.ToByteArray());
            expected.Sharpen();
            // ErrorMetric.Absolute counts differing pixels, so 0 means the answer equals a local
            // Sharpen of the same PNG exactly; the next assertion shows that sharpening changed
            // the picture, so this first check cannot pass trivially.
            Assert.Equal(0, expected.Compare(result, ErrorMetric.Absolute));
            Assert.NotEqual(0, _picture.Compare(result, ErrorMetric.Absolute));
        }

        [Fact]
        public async Task BaiduWatermarkRemovalFillsOnlyTheMarkedRegions()
        {
            // Only this region should be filled: pixels (2,3) and (11,10) inside it must end up
            // the same colour, while (30,20), outside it, must keep the original colour.
            var regions = new[] { new RectangleRegion(2.7, 3, 10, 8) };
            var result = new MagickImage(Convert.FromBase64String(await new BaiDuCloudImageProcessor().ClearWatermarks(_picture.ToBase64(), regions)));

            using var pixels = result.GetPixels();
            Assert.Equal(pixels.GetPixel(2, 3).ToColor(), pixels.GetPixel(11, 10).ToColor());
            Assert.Equal(_picture.GetPixels().GetPixel(30, 20).ToColor(), pixels.GetPixel(30, 20).ToColor());
        }

        [Fact]
        public async Task BaiduErrorAnswerGivesNull()
        {
            // Three bytes are not a picture, so the server answers with an error, which the
            // processor turns into null.
            Assert.Null(await new BaiDuCloudImageProcessor().EnhanceImageClarity(Convert.ToBase64String(new byte[] { 1, 2, 3 })));
        }

        [Fact]
        public async Task AliLosslessZoomReturnsAPictureTwiceTheSize()
        {
            // A factor of 2 on the 40 x 30 picture should give 80 x 60.
            var result = Download(await new AliCloudImageProcessor().LosslessScaleImage("photo_1", _picture.ToBase64(), 2));

            Assert.Equal(80u, result.Width);
            Assert.Equal(60u, result.Height);
        }

        [Fact]
        public async Task AliColourisingReturnsAWarmToneOfTheGreyPicture()
        {
            // The checkerboard is grey, so a red channel above the blue one at the centre pixel
            // (20,15) shows that colour was added.
            var result = Download(await new AliCloudImageProcessor().ColorizeImage("photo_2", _picture.ToBase64()));

            var colour = result.GetPixels().GetPixel(20, 15).ToColor();
            Assert.True(colour.R > colour.B);
        }

        [Fact]
        public async Task AliStyleImitationTakesTheStylePicturesColours()
        {
            // A 2 x 1 style picture: one red pixel and one pixel set to another colour, written to
            // a unique temp file.
            string stylePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var style = new MagickImage(MagickColors.Red, 2, 1))
            {
                style.GetPixels().SetPixel(1, 0, new byte[] { 0, 0, 255 });
                style.Write(stylePath, MagickFormat.Png);
            }

            var result = Download(await new AliCloudImageProcessor().ImitatePhotoStyle("photo_3", _picture.ToBase64(), stylePath));

            Assert.Equal(40u, result.Width);
            // The width stays at 40, and the result may hold no colours beyond the style picture's
            // two.
            Assert.True(result.TotalColors <= 2);
        }

        [Fact]
        public async Task AliDynamicImageIsAnAnimationOfThePicture()
        {
            string url = await new AliCloudImageProcessor().GenerateDynamicImage("photo_4", _picture.ToBase64(), "11");

            // The URL points to a multi-frame file; more than one frame means the picture was
            // animated, and the first frame keeps the source width.
            using var frames = new MagickImageCollection(new WebClient().DownloadData(url));
            Assert.True(frames.Count > 1);
            Assert.Equal(40u, frames[0].Width);
        }

        [Fact]
        public async Task AliErrorAnswerGivesNull()
        {
            Assert.Null(await new AliCloudImageProcessor().ColorizeImage("photo_5", Convert.ToBase64String(new byte[] { 1, 2, 3 })));
        }

        [Fact]
        public async Task AliWithNobodyListeningGivesNull()
        {
            // Stopping the server first leaves nothing listening, and the processor is expected to
            // return null rather than throw.
            _server.Dispose();

            Assert.Null(await new AliCloudImageProcessor().LosslessScaleImage("photo_6", _picture.ToBase64(), 2));
        }
    }
}
