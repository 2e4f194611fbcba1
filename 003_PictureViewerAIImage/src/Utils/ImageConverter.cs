/*
 * Reads a whole image file and returns its bytes as a base64 string, the form the processors'
 * base64 methods take.
 */
using System;
using System.IO;

namespace PictureViewer.AIImage.Utils
{
    public class ImageConverter
    {
        public static string ConvertImageToBase64(string imagePath)
        {
            try
            {
                using (FileStream fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        fileStream.CopyTo(memoryStream);
                        byte[] imageBytes = memoryStream.ToArray();
                        return Convert.ToBase64String(imageBytes);
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing file, denied access or any other read error returns null. The REST
                // processor methods treat null like empty input and return null.
                return null;
            }
        }
    }
}
