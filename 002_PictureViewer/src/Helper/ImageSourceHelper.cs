/*
 * Conversions between file paths, base64 text, byte arrays, GDI+ images and WPF image sources,
 * plus helpers for file icons, QR codes, grayscale and the app icon. The base64, absolute-path,
 * byte-array and Magick-based loaders catch every exception and return null, so callers check the
 * result instead. The icon, PNG round-trip, grayscale, pixel-copy and clone helpers let exceptions
 * through. QR codes are drawn with GDI+ and then passed as PNG into a BitmapImage.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using ImageMagick;
using QRCoder;
using ImageSource = System.Windows.Media.ImageSource;
using Size = System.Windows.Size;

namespace PictureViewer.Helper
{
    public static class ImageSourceHelper
    {
        public static BitmapSource LoadImageFromRelativePath(string relativeImagePath)
        {
            Uri uri = new Uri(relativeImagePath, UriKind.Relative);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = uri;
            image.EndInit();
            return image;
        }

        /// <summary>
        /// The default size (0,0) keeps the icon's own size.
        /// </summary>
        public static BitmapSource PathToIcon(string filePath, Size size = default)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            BitmapSizeOptions options = BitmapSizeOptions.FromEmptyOptions();
            if (size != default(Size))
            {
                options = BitmapSizeOptions.FromWidthAndHeight((int)size.Width, (int)size.Height);
            }
            if (!File.Exists(filePath))
            {
                // Handles icon references such as "C:\app.exe,0" when no such file exists:
                // everything from the last comma is cut off. The search starts at Length-2, so a
                // comma in the last position is ignored. The icon index itself is not used.
                int commaIndex = filePath.LastIndexOf(",", filePath.Length - 2, StringComparison.Ordinal);
                if (commaIndex >= 0)
                {
                    filePath = filePath.Substring(0, commaIndex);
                }
            }
            if (!File.Exists(filePath))
            {
                return null;
            }
            using (Icon icon = Icon.ExtractAssociatedIcon(filePath))
            {
                return icon == null ? null : System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, options);
            }
        }

        public static ImageSource Base64ToImageSource(string baseStr)
        {
            try
            {
                // Invalid base64 throws FormatException, which is caught below, so bad text gives
                // null just like undecodable image bytes.
                return BytesToImageSource(Convert.FromBase64String(baseStr));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string ConvertImageToBase64(string imagePath)
        {
            try
            {
                // Reads the whole file into memory before encoding. A missing or unreadable file
                // gives null.
                using (FileStream fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        fileStream.CopyTo(memoryStream);
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static BitmapImage GetBitImageSource(string path)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // The path must be absolute; a relative string makes the Uri constructor throw,
                // which gives null.
                image.UriSource = new Uri(path);
                image.EndInit();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static ImageSource BytesToImageSource(byte[] imgData)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                // A null array makes the MemoryStream constructor throw, which is caught like any
                // decoding failure and gives null.
                MemoryStream stream = new MemoryStream(imgData);
                image.BeginInit();
                image.StreamSource = stream;
                image.EndInit();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static BitmapImage BitmapToBitmapImage(Bitmap bmp)
        {
            // The PNG round trip keeps alpha. Position is reset to 0 so the BitmapImage reads from
            // the start of the stream.
            MemoryStream stream = new MemoryStream();
            bmp.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            image.EndInit();
            return image;
        }

        public static ImageSource QRcodeStrToImageSource(string qrcodeStr)
        {
            // Error correction level Q. The graphic uses 4 pixels per module, black on white, with
            // no icon and with the quiet zone drawn.
            QRCodeData data = new QRCodeGenerator().CreateQrCode(qrcodeStr, QRCodeGenerator.ECCLevel.Q, false, false, QRCodeGenerator.EciMode.Default, -1);
            Bitmap graphic = new QRCode(data).GetGraphic(4, Color.Black, Color.White, null, 32, 2, true, null);
            return BitmapToBitmapImage(graphic);
        }

        public static ImageSource GetImageSourceFromPath(string imagePath)
        {
            try
            {
                if (!File.Exists(imagePath))
                {
                    // Thrown only to be caught below, so a missing file gives null like any Magick
                    // read error.
                    throw new FileNotFoundException("Image file not found.", imagePath);
                }
                // Reads the file through Magick.NET, so any format ImageMagick decodes is
                // accepted. The MagickImage is disposed as soon as the conversion returns.
                using (MagickImage image = new MagickImage(imagePath))
                {
                    return image.ToBitmapSource();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Image ConvertToGrayscale(Image original)
        {
            // new Bitmap(w, h) is 32bpp ARGB and starts fully transparent, so transparent source
            // pixels stay transparent.
            Bitmap result = new Bitmap(original.Width, original.Height);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                // Each output colour channel becomes 0.3 R + 0.59 G + 0.11 B, and alpha is kept.
                // For example, (200, 100, 50) gives 60 + 59 + 5.5 = 124.5 on each channel.
                ColorMatrix colorMatrix = new ColorMatrix(new float[][]
                {
                    new float[] { 0.3f, 0.3f, 0.3f, 0f, 0f },
                    new float[] { 0.59f, 0.59f, 0.59f, 0f, 0f },
                    new float[] { 0.11f, 0.11f, 0.11f, 0f, 0f },
                    new float[] { 0f, 0f, 0f, 1f, 0f },
                    new float[] { 0f, 0f, 0f, 0f, 1f }
                });
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(colorMatrix);
                Rectangle destination = new Rectangle(0, 0, original.Width, original.Height);
                graphics.DrawImage(original, destination, 0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);
            }
            return result;
        }

        public static Image ConvertImageSourceToImage(ImageSource imageSource)
        {
            if (imageSource == null)
            {
                return null;
            }
            // Only a BitmapSource can be encoded; other ImageSource kinds, such as drawings, give
            // null.
            if (!(imageSource is BitmapSource bitmapSource))
            {
                return null;
            }
            // The stream stays open: the image reads from it for as long as it lives.
            MemoryStream stream = new MemoryStream();
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            encoder.Save(stream);
            stream.Position = 0;
            // The PNG round trip keeps alpha and accepts any source pixel format.
            return Image.FromStream(stream);
        }

        public static Image ConvertImageSourceToImage_(ImageSource imageSource)
        {
            if (imageSource is BitmapSource bitmapSource)
            {
                // No format conversion happens here, so the source must be 32 bits per pixel with
                // the byte order Format32bppArgb expects (B, G, R, A in memory).
                int width = bitmapSource.PixelWidth;
                int height = bitmapSource.PixelHeight;
                byte[] pixels = new byte[width * height * 4];
                bitmapSource.CopyPixels(pixels, width * 4, 0);
                Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                // A single copy works because a new 32bpp bitmap's stride is width * 4, the same
                // stride used for CopyPixels.
                Marshal.Copy(pixels, 0, bitmapData.Scan0, pixels.Length);
                bitmap.UnlockBits(bitmapData);
                return bitmap;
            }
            return null;
        }

        public static ImageSource CloneImage(ImageSource source)
        {
            if (source is BitmapSource bitmapSource)
            {
                // WriteableBitmap copies the pixels; Freeze makes the clone read-only and usable
                // from other threads.
                WriteableBitmap clone = new WriteableBitmap(bitmapSource);
                clone.Freeze();
                return clone;
            }
            return null;
        }

        public static ImageSource GetAppIconAsImageSource()
        {
            // Takes the icon associated with the running executable and converts it at its own
            // size.
            Icon icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
            if (icon == null)
            {
                return null;
            }
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
