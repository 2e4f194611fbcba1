using ImageMagick;
using System;

namespace PictureViewer.EditPicture.Helper
{
    public static class CropImageHelper
    {
        /// <summary>
        /// Crops a Base64 picture to a rectangle of its pixels; the result is Base64 in the
        /// picture's own format.
        /// </summary>
        public static string Crop(string base64, int x, int y, int width, int height)
        {
            using (var image = new MagickImage(Convert.FromBase64String(base64)))
            {
                image.Crop(new MagickGeometry(x, y, (uint)width, (uint)height));
                // Crop keeps the old page offset; ResetPage makes the result start at 0,0.
                image.ResetPage();
                return image.ToBase64();
            }
        }
    }
}
