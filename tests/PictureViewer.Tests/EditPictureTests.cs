/*
 * Checks the crop helper, which takes and returns a base64 picture. A 40 x 30 white PNG with two
 * marked pixels is cropped, and the result's size and marked corners pin down the rectangle's
 * origin and its width and height.
 */
using System;
using ImageMagick;
using PictureViewer.EditPicture.Helper;
using Xunit;

namespace PictureViewer.Tests
{
    /// <summary>
    /// The edit-picture window's crop (CropImageHelper.Crop, as AIEditViewModel.CropImage calls it
    /// with the rectangle dragged on the crop layer).
    /// </summary>
    public class EditPictureTests
    {
        [Fact]
        public void CropGivesTheRectanglesSizeAndPixels()
        {
            using (var image = new MagickImage(MagickColors.White, 40, 30) { Format = MagickFormat.Png })
            {
                using (var pixels = image.GetPixels())
                {
                    // Red marks (10, 5), the crop origin. Blue marks (29, 14), the last pixel
                    // inside a 20 x 10 rectangle starting there, since 10 + 20 - 1 = 29 and 5 + 10
                    // - 1 = 14.
                    pixels.SetPixel(10, 5, new byte[] { 255, 0, 0 });
                    pixels.SetPixel(29, 14, new byte[] { 0, 0, 255 });
                }

                string base64 = CropImageHelper.Crop(image.ToBase64(), 10, 5, 20, 10);

                using (var cropped = new MagickImage(Convert.FromBase64String(base64)))
                using (var pixels = cropped.GetPixels())
                {
                    Assert.Equal((20u, 10u), (cropped.Width, cropped.Height));
                    Assert.Equal("#FF0000FF", pixels.GetPixel(0, 0).ToColor().ToString());
                    Assert.Equal("#0000FFFF", pixels.GetPixel(19, 9).ToColor().ToString());
                    // Pixel (1, 0) is white, showing that only the two marked pixels carry colour.
                    Assert.Equal("#FFFFFFFF", pixels.GetPixel(1, 0).ToColor().ToString());
                }
            }
        }
    }
}
