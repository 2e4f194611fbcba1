/*
 * Each filter test builds a small picture in memory, runs one filter's Processing on it in place,
 * and checks a property the effect must have rather than exact pixel values. The properties are
 * greyness, lightness, colour count, level range and a frame. The last test writes a two-frame GIF
 * with AnimatedGifEncoder, reads it back with Magick.NET and compares every pixel with the bitmaps
 * that were encoded.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using ImageMagick;
using PictureViewer.Filter;
using PictureViewer.Helper;
using Xunit;

namespace PictureViewer.Tests
{
    /// <summary>
    /// The edit page's filters (IImageFilter.Processing, as EditViewModel calls them).
    /// </summary>
    public class ViewerToolsTests
    {
        private static MagickImage Flat(byte r, byte g, byte b, uint size = 40)
        {
            // The square is a single colour, 40 pixels a side unless size is given.
            return new MagickImage(new MagickColor(r, g, b), size, size);
        }

        /// <summary>
        /// A horizontal grey ramp from 100 to 150.
        /// </summary>
        private static MagickImage Ramp()
        {
            var image = new MagickImage(MagickColors.Black, 51, 10);
            using (var pixels = image.GetPixels())
            {
                for (int x = 0; x < 51; x++)
                {
                    for (int y = 0; y < 10; y++)
                    {
                        // The grey is 100 + x, so column 0 is 100 and column 50 is 150: 51
                        // distinct greys, one per column.
                        byte v = (byte)(100 + x);
                        pixels.SetPixel(x, y, new[] { v, v, v });
                    }
                }
            }
            return image;
        }

        private static IMagickColor<byte> Pixel(MagickImage image, int x, int y)
        {
            // Reads one pixel as an 8-bit colour.
            return image.GetPixels().GetPixel(x, y).ToColor();
        }

        private static bool AllGrey(MagickImage image)
        {
            using (var pixels = image.GetPixels())
            {
                // A picture counts as grey only if every pixel has R = G = B.
                return pixels.Select(p => p.ToColor()).All(c => c.R == c.G && c.G == c.B);
            }
        }

        [Fact]
        public void BlackWhiteLeavesNoColour()
        {
            using (var image = Flat(200, 60, 40))
            {
                new BlackWhiteFilter().Processing(image);
                Assert.True(AllGrey(image));
            }
        }

        [Fact]
        public void BrightnessMakesThePictureLighter()
        {
            using (var image = Flat(100, 100, 100))
            {
                new BrightnessFilter().Processing(image);
                Assert.True(Pixel(image, 5, 5).R > 100);
            }
        }

        [Fact]
        public void ColorfulRaisesSaturation()
        {
            using (var image = Flat(160, 100, 80))
            {
                new ColorfulFilter().Processing(image);
                var c = Pixel(image, 5, 5);
                // The input has R - B = 80. A larger gap after filtering means the colour moved
                // further from grey.
                Assert.True(c.R - c.B > 160 - 80);
            }
        }

        [Fact]
        public void NostalgicTurnsGreyToSepia()
        {
            using (var image = Flat(128, 128, 128))
            {
                new NostalgicFilter().Processing(image);
                var c = Pixel(image, 5, 5);
                // A grey input coming out with R > G > B has been given a warm brown tint.
                Assert.True(c.R > c.G && c.G > c.B);
            }
        }

        [Fact]
        public void CartoonFlattensAGradientIntoFewColours()
        {
            using (var image = Ramp())
            {
                new CartoonFilter().Processing(image);
                // 51 / 4 is integer division and gives 12, so the 51 greys must collapse to at
                // most 11 colours.
                Assert.True(image.TotalColors < 51 / 4);
            }
        }

        [Fact]
        public void NaturalStretchesTheLevelsToTheFullRange()
        {
            using (var image = Ramp())
            {
                new NaturalFilter().Processing(image);
                // The ramp's ends, 100 and 150, must map to 0 and 255.
                Assert.Equal(0, Pixel(image, 0, 0).R);
                Assert.Equal(255, Pixel(image, 50, 0).R);
            }
        }

        [Fact]
        public void OilPaintMergesNoiseIntoPatches()
        {
            using (var image = Flat(128, 128, 128, 60))
            {
                // Gaussian noise gives the flat square many distinct colours. Oil paint must cut
                // that count by more than half.
                image.AddNoise(NoiseType.Gaussian);
                uint before = image.TotalColors;
                new OilPaintFilter().Processing(image);
                Assert.True(image.TotalColors < before / 2);
            }
        }

        [Fact]
        public void OldMovieIsGreyWithGrain()
        {
            using (var image = Flat(200, 60, 40))
            {
                new OldMovieFilter().Processing(image);
                Assert.True(AllGrey(image));
                // A flat input has one colour, so more than 10 distinct greys afterwards means
                // grain was added.
                Assert.True(image.TotalColors > 10);
            }
        }

        [Fact]
        public void PolaroidFramesThePictureInWhite()
        {
            using (var image = Flat(200, 60, 40))
            {
                new PolaroidFilter().Processing(image);
                // The frame makes the picture larger than 40 x 40. The corner must be pure white,
                // and the centre must keep the original colour exactly.
                Assert.True(image.Width > 40 && image.Height > 40);
                var corner = Pixel(image, 0, 0);
                Assert.Equal(new byte[] { 255, 255, 255 }, new[] { corner.R, corner.G, corner.B });
                var centre = Pixel(image, (int)image.Width / 2, (int)image.Height / 2);
                Assert.Equal(new byte[] { 200, 60, 40 }, new[] { centre.R, centre.G, centre.B });
            }
        }

        [Fact]
        public void SketchIsAGreyDrawingOfThePicture()
        {
            using (var image = Flat(200, 60, 40))
            {
                // Noise gives the sketch edges to draw. The nonzero RMS difference from the clone
                // shows the output is a new picture and not merely a grey copy of a flat one.
                image.AddNoise(NoiseType.Gaussian);
                using (var before = (MagickImage)image.Clone())
                {
                    new SketchFilter().Processing(image);
                    Assert.True(AllGrey(image));
                    Assert.NotEqual(0, image.Compare(before, ErrorMetric.RootMeanSquared));
                }
            }
        }

        [Fact]
        public void AnimatedGifReadsBackFrameByFrame()
        {
            // Colours from the encoder's 3-3-2 table, at random so the LZW table fills and restarts.
            byte[] levels = { 0, 36, 72, 109, 145, 182, 218, 255 };
            var random = new Random(1);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gif");
            var frames = new[] { new Bitmap(200, 150), new Bitmap(200, 150) };
            var encoder = new AnimatedGifEncoder();
            encoder.Start(path);
            encoder.SetSize(200, 150);
            // The delay is given as 500 ms and read back as 50, because a GIF stores delays in
            // hundredths of a second.
            encoder.SetDelay(500);
            // A repeat of 0 reads back as AnimationIterations 0, which in GIF means loop forever.
            encoder.SetRepeat(0);
            foreach (var frame in frames)
            {
                for (int y = 0; y < 150; y++)
                {
                    for (int x = 0; x < 200; x++)
                    {
                        // Blue takes one of four values, 0, 85, 170 or 255.
                        frame.SetPixel(x, y, Color.FromArgb(levels[random.Next(8)], levels[random.Next(8)], random.Next(4) * 85));
                    }
                }
                encoder.AddFrame(frame);
            }
            encoder.Finish();
            using (var gif = new MagickImageCollection(path))
            {
                Assert.Equal(2, gif.Count);
                Assert.Equal(0u, gif[0].AnimationIterations);
                Assert.Equal(50u, gif[1].AnimationDelay);
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal(new uint[] { 200, 150 }, new[] { gif[i].Width, gif[i].Height });
                    using (var pixels = gif[i].GetPixels())
                    {
                        // Alpha is dropped by masking ToArgb with 0xFFFFFF and only RGB is
                        // compared. Exact equality needs the encoder to keep every colour, which
                        // is why each colour is drawn from its table.
                        Assert.All(pixels, p => Assert.Equal(frames[i].GetPixel(p.X, p.Y).ToArgb() & 0xFFFFFF,
                            (int)(p.ToColor().R << 16 | p.ToColor().G << 8 | p.ToColor().B)));
                    }
                }
            }
            File.Delete(path);
        }
    }
}
