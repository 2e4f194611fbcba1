/*
 * Turns picture files into PDF documents with iTextSharp, and stitches several pictures into one
 * image with System.Drawing. Both PDF entry points build a path-to-rotation map with rotation 0
 * and hand it to PictureToPDF. PictureToPDF first writes each picture to a temporary copy through
 * SettingRotateFlip, so the EXIF orientation is applied to the pixels. It then lays the copies out
 * one per page and deletes them afterwards. Page sizes come from GetImageSizeByMagickImage, whose
 * 0×0 result means the size could not be read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PictureViewer.Converter.Enums;
using iTextSharp.text.pdf;
using iTextSharp.text;
using PictureViewer.Converter.Models;
using Image = System.Drawing.Image;
using Rectangle = iTextSharp.text.Rectangle;

namespace PictureViewer.Converter.Helper
{
    /// <summary>
    /// 图片转换为PDF
    /// </summary>
    public static class Image2PDFHepler
    {
        /// <summary>
        /// Runs on a worker thread and reports (true, "") on success or (false, message) on
        /// failure. The message is prefixed when PictureToPDF reports failure, and is the
        /// exception's message when something throws.
        /// </summary>
        public static async Task<Tuple<bool, string>> Image2PDFConvert(string imagePath, string savepath, ToPdfSettingsModel settings)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    // The value 0 is the extra rotation passed to SettingRotateFlip, so only the
                    // EXIF orientation turns the picture.
                    var tuple = await PictureToPDF(new Dictionary<string, int> { { imagePath, 0 } }, savepath,
                    settings.PDFDirection, settings.PDFSize, settings.PDFMargins);
                    if (tuple.Item1) return Tuple.Create(true, "");
                    else return Tuple.Create(false, "文件转换失败：" + tuple.Item2);
                }
                catch (Exception ex)
                {
                    return Tuple.Create(false, ex.Message);
                }
            });
        }

        /// <summary>
        /// 多张图片转换到一个PDF文档中
        /// </summary>
        /// <param name="imagePaths"></param>
        /// <param name="savepath"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static async Task<Tuple<bool, string>> AllImgaeToPDFAsync(List<string> imagePaths, string savepath, ToPdfSettingsModel settings)
        {
            // Each path maps to an extra rotation of 0. A path listed twice makes Add throw before
            // the try, so the returned task faults instead of yielding false.
            Dictionary<string, int> imageDic = new Dictionary<string, int>();
            foreach (var item in imagePaths)
            {
                imageDic.Add(item, 0);
            }
            try
            {
                var tuple = await PictureToPDF(imageDic, savepath, settings.PDFDirection, settings.PDFSize, settings.PDFMargins);
                // PictureToPDF's own failure text is replaced by a generic message here.
                if (tuple.Item1) return Tuple.Create(true, "");
                else return Tuple.Create(false, "合成失败");
            }
            catch (Exception ex)
            {
                return Tuple.Create(false, ex.Message);
            }
        }

        /// <summary>
        /// 合并图片
        /// </summary>
        /// <param name="fileList">文件列表</param>
        /// <param name="toPath">目标文件</param>
        /// <param name="outputExtension">目标文件格式</param>
        /// <param name="mergeType">合并方向</param>
        public static void CombineImages(List<string> fileList, string toPath, string outputExtension, ImageMergeOrientationEnum mergeType = ImageMergeOrientationEnum.Vertical)
        {
            List<FileInfo> fileInfoList = new List<FileInfo>();
            foreach (var imagePath in fileList)
            {
                fileInfoList.Add(new FileInfo(imagePath));
            }
            //获取最宽的宽度赋值宽度
            List<Image> images = new List<Image>();
            foreach (string imgPath in fileList)
            {
                // Image.FromStream needs its stream kept open for the image's lifetime, and this
                // stream is closed right after loading, so a copy made while it is open is kept.
                using (FileStream fs = new FileStream(imgPath, FileMode.Open))
                using (Image loaded = Image.FromStream(fs))
                {
                    images.Add(new Bitmap(loaded));
                }
            }

            //定义输出图片大小
            int outputWidth;
            // Horizontal sums the widths and keeps the tallest height. Vertical keeps the widest
            // width and sums the heights. None takes the widest width and the tallest height. For
            // 100×50 and 80×70, Vertical gives 100×120 and Horizontal gives 180×70. An empty list
            // makes Max throw InvalidOperationException in every mode.
            if (mergeType != ImageMergeOrientationEnum.Horizontal)
            {
                outputWidth = images.Max(img => img.Width);//获取图片集合中最宽得一张
            }
            else
            {
                outputWidth = images.Sum(img => img.Width);
            }
            int outputHeight = mergeType == ImageMergeOrientationEnum.Vertical ? images.Sum(img => img.Height) : images.Max(img => img.Height);
            var outputImg = new Bitmap(outputWidth, outputHeight);

            var g = Graphics.FromImage(outputImg);
            // Areas that no picture covers, such as the strip beside a narrower picture in a
            // vertical stack, keep this background colour.
            g.Clear(SystemColors.AppWorkspace);//清除画布

            int width = outputWidth;
            int height = outputHeight;
            // restHeight only marks whether the first picture has been drawn. After that, width
            // and height become running offsets that start from the first picture's size, not from
            // the canvas size.
            int restHeight = 0;
            int restWidth = 0;
            //逐一将图片添加到画布上
            foreach (Image item in images)
            {
                // The first picture goes to the top-left corner in every mode.
                if (restHeight == 0)
                {
                    g.DrawImage(item, new Point(0, 0));
                    restHeight++;
                    width = item.Width;
                    height = item.Height;
                }
                else
                {
                    // Each later picture is placed right after the earlier ones along the merge
                    // direction. With None, a second picture throws ArgumentOutOfRangeException,
                    // while a single picture is saved on its own.
                    switch (mergeType)
                    {
                        case ImageMergeOrientationEnum.Horizontal:
                            {
                                g.DrawImage(item, new Point(width, 0));
                                width += item.Width;
                                break;
                            }
                        case ImageMergeOrientationEnum.Vertical:
                            {
                                g.DrawImage(item, new Point(0, height));
                                height += item.Height;
                                break;
                            }
                        default: throw new ArgumentOutOfRangeException(nameof(mergeType));
                    }
                }
                // Each copy is released as soon as it has been drawn.
                item.Dispose();
            }
            g.Dispose();
            ImageFormat imageFormat = ImageFormat.Png;
            // Only "png", "jpg" and "bmp" are recognised, in any case and without a dot; anything
            // else, including "jpeg", is saved as PNG.
            switch (outputExtension.ToLower())
            {
                case "png":
                    imageFormat = ImageFormat.Png;
                    break;

                case "jpg":
                    imageFormat = ImageFormat.Jpeg;
                    break;

                case "bmp":
                    imageFormat = ImageFormat.Bmp;
                    break;
            }
            outputImg.Save(toPath, imageFormat);
            outputImg.Dispose();
        }

        /// <summary>
        /// 图片转PDF
        /// </summary>
        /// <param name="imageRotations"></param>
        /// <param name="buildPath"></param>
        /// <param name="pDFDirection"></param>
        /// <param name="pDFSize"></param>
        /// <param name="pDFMargins"></param>
        /// <returns></returns>
        public static async Task<Tuple<bool, string>> PictureToPDF(
            Dictionary<string, int> imageRotations, string buildPath,
            PDFDirectionEnum pDFDirection, PDFSizeEnum pDFSize,
            PDFMarginsEnum pDFMargins)
        {
            // Each value in imageRotations is an extra rotation in degrees, added to any EXIF
            // orientation before the image is written to a temporary copy.
            return await Task.Run(() =>
            {
                List<string> imageFilePathList = new List<string>();
                foreach (var image in imageRotations)
                {
                    // Each picture is written to a temporary path before layout, and every path
                    // collected here is deleted in finally, whatever the outcome.
                    string tempRotateFilePath = FileNameCheckHelper.GetNewPathForDupes(image.Key);
                    SettingRotateFlip(image.Key, tempRotateFilePath, image.Value);
                    imageFilePathList.Add(tempRotateFilePath);
                }

                Document document = null;
                try
                {
                    //创建PDF大小
                    Rectangle rectangle = iTextSharp.text.PageSize.A4;
                    //创建PDF边距
                    float margin = 0;

                    // The margin is 0, 10 or 20 points and applies to all four sides.
                    switch (pDFMargins)
                    {
                        case PDFMarginsEnum.NoMargins:
                            margin = 0f;
                            break;

                        case PDFMarginsEnum.NarrowMargin:
                            margin = 10f;
                            break;

                        case PDFMarginsEnum.WideMargin:
                            margin = 20f;
                            break;
                    }

                    switch (pDFSize)
                    {
                        case PDFSizeEnum.OriginalSize:
                            // The first page takes the first picture's size, capped at 14400 on
                            // each side, with no margin. If that size cannot be read (0×0), the
                            // page falls back to A4 and the chosen margin stays. An empty picture
                            // list makes this index throw, and the general catch below returns
                            // that as a failure.
                            GetImageSizeByMagickImage(imageFilePathList[0], out Size imageSize);
                            if (imageSize != new Size(0, 0))
                            {
                                //尺寸超过PDF容纳上限时将会异常
                                int imgWidth = Math.Min(imageSize.Width, 14400);
                                int imgHeight = Math.Min(imageSize.Height, 14400);
                                rectangle = new RectangleReadOnly(imgWidth, imgHeight);
                                margin = 0f;//原始大小模式下，无边距
                            }
                            else
                            {
                                rectangle = iTextSharp.text.PageSize.A4;
                            }

                            break;

                        case PDFSizeEnum.A4:
                            rectangle = iTextSharp.text.PageSize.A4;
                            break;

                        case PDFSizeEnum.A3:
                            rectangle = iTextSharp.text.PageSize.A3;
                            break;
                    }

                    // A4 and A3 are portrait by default, so Transverse here rotates them to
                    // landscape; original size ignores direction.
                    if (pDFDirection == PDFDirectionEnum.Transverse && pDFSize != PDFSizeEnum.OriginalSize)
                    {
                        rectangle = rectangle.Rotate();
                    }

                    document = new Document(rectangle, margin, margin, margin, margin);//上下左右都预留margin
                    // This is the usable area inside the margins. For A4 (595×842) with a 10-point
                    // margin it is 575×822.
                    float imageWidth = rectangle.Width - document.RightMargin - document.LeftMargin;//文档宽度
                    float imageHeight = rectangle.Height - document.TopMargin - document.BottomMargin;//文档高度

                    var writer = PdfWriter.GetInstance(document, new FileStream(buildPath, FileMode.Create));

                    for (var i = 0; i < imageFilePathList.Count; i++)
                    {
                        document.Open();
                        iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(imageFilePathList[i]);
                        // In original-size mode each picture is pinned to the page's bottom-left
                        // corner at its own size, without scaling.
                        if (pDFSize == PDFSizeEnum.OriginalSize)
                        {
                            //PDF大小设置与图片大小相同
                            Size imageSize;
                            // SetPageSize only takes effect on the page that the following NewPage
                            // starts, so the size set now is the next picture's size. The last
                            // picture sets its own size for the trailing page. These later sizes
                            // are not capped at 14400 the way the first page is.
                            if (i + 1 < imageFilePathList.Count)
                            {
                                //新页面尺寸对下一页生效，取后一张图片的尺寸
                                GetImageSizeByMagickImage(imageFilePathList[i + 1], out imageSize);
                            }
                            else
                            {
                                //最后一张图片取自身尺寸
                                GetImageSizeByMagickImage(imageFilePathList[i], out imageSize);
                            }
                            document.SetPageSize(new Rectangle(imageSize.Width, imageSize.Height));
                            img.SetAbsolutePosition(0, 0);
                        }
                        else
                        {
                            //缩放图片大小
                            if (img.ScaledWidth >= imageWidth - margin || img.ScaledHeight >= imageHeight - margin)
                            {
                                img.ScaleToFit(imageWidth - margin, imageHeight - margin);
                            }
                            //图片放中央
                            img.SetAbsolutePosition((imageWidth - img.ScaledWidth) / 2 + margin, (imageHeight - img.ScaledHeight) / 2 + margin);
                            img.Alignment = Element.ALIGN_CENTER;
                        }

                        writer.DirectContent.AddImage(img);
                        // Each picture gets a page of its own.
                        document.NewPage();
                    }

                    return new Tuple<bool, string>(true, string.Empty);
                }
                catch (iTextSharp.text.DocumentException ex) when (ex.Message.Contains("The page size must be smaller than 14400 by 14400."))
                {
                    return new Tuple<bool, string>(false, "图片尺寸过大，超出PDF尺寸限制");
                }
                catch (Exception ex)
                {
                    return new Tuple<bool, string>(false, ex.ToString());
                }
                finally
                {
                    // This runs after the result tuple has been built, so the temporary files are
                    // already gone when the caller sees the result.
                    foreach (var filepath in imageFilePathList)
                    {
                        if (File.Exists(filepath))
                        {
                            File.Delete(filepath);
                        }
                    }

                    // In iText, closing the document also closes the writer attached to it, and
                    // that completes the PDF file.
                    if (document != null)
                    {
                        document.Close();
                    }

                    if (document != null)
                    {
                        document.Dispose();
                    }
                }
            });
        }

        /// <summary>
        /// 生成修正旋转角度后的图片
        /// </summary>
        /// <param name="srcPathName"></param>
        /// <param name="newPathName"></param>
        /// <param name="rotate"></param>
        public static void SettingRotateFlip(string srcPathName, string newPathName, int rotate)
        {
            // The final turn is the caller's rotate plus the EXIF turn. For example, rotate 90
            // with EXIF orientation 6 gives 180, so the copy is turned 180 degrees. Totals that
            // are not a multiple of 90 leave the picture unturned, and so do negative ones such as
            // −90, whose remainder is −90. If anything fails, the source is copied unchanged over
            // newPathName.
            try
            {
                using (Image thumb = new Bitmap(srcPathName))
                {
                    foreach (var prop in thumb.PropertyItems)
                    {
                        //Orientation--274 Exif信息中携带的旋转属性编号
                        RotateFlipType flipType = RotateFlipType.RotateNoneFlipNone;
                        // Only property 274 sets a turn: EXIF values 6, 3 and 8 map to 90, 180 and
                        // 270 degrees, and any other value means no turn.
                        if (prop.Id == 274)
                        {
                            // 修正数码相机90度或180度的问题
                            flipType = prop.Value[0] == 6
                                ? RotateFlipType.Rotate90FlipNone
                                : prop.Value[0] == 3
                                    ? RotateFlipType.Rotate180FlipNone
                                    : prop.Value[0] == 8
                                        ? RotateFlipType.Rotate270FlipNone
                                        : prop.Value[0] == 1
                                            ? RotateFlipType.RotateNoneFlipNone
                                            : RotateFlipType.RotateNoneFlipNone;

                            // The tag is zeroed and written back, so the saved copy, whose pixels
                            // are already turned, no longer carries the camera's turn.
                            prop.Value[0] = 0;
                        }
                        switch (flipType)
                        {
                            case RotateFlipType.Rotate90FlipNone:
                                {
                                    rotate += 90;
                                    break;
                                }
                            case RotateFlipType.Rotate180FlipNone:
                                {
                                    rotate += 180;
                                    break;
                                }
                            case RotateFlipType.Rotate270FlipNone:
                                {
                                    rotate += 270;
                                    break;
                                }
                            case RotateFlipType.RotateNoneFlipNone:
                                {
                                    break;
                                }
                            default:
                                break;
                        }
                        // Every property is written back, so the copy keeps the source's metadata
                        // and only the orientation changes.
                        thumb.SetPropertyItem(prop);
                    }
                    RotateFlipType rft = RotateFlipType.RotateNoneFlipNone;
                    switch (rotate % 360)
                    {
                        case 0:
                            {
                                rft = RotateFlipType.RotateNoneFlipNone;
                                break;
                            }
                        case 90:
                            {
                                rft = RotateFlipType.Rotate90FlipNone;
                                break;
                            }
                        case 180:
                            {
                                rft = RotateFlipType.Rotate180FlipNone;
                                break;
                            }
                        case 270:
                            {
                                rft = RotateFlipType.Rotate270FlipNone;
                                break;
                            }
                        default: break;
                    }
                    //带图片信息创建一个新的图片
                    thumb.RotateFlip(rft);
                    // RawFormat gives the copy the same file format as the source.
                    thumb.Save(newPathName, thumb.RawFormat);
                }
            }
            catch (Exception ex)
            {
                File.Copy(srcPathName, newPathName, true);
            }
        }

        /// <summary>
        /// 返回指定位置图片的尺寸
        /// </summary>
        /// <param name="ImagePath"></param>
        /// <returns></returns>
        public static void GetImageSizeByMagickImage(string ImagePath, out Size ImageSize)
        {
            // Reads only the dimensions, calling Image.FromStream with colour management and
            // image-data validation turned off. Any failure, such as a missing or unreadable file,
            // yields 0×0, which PictureToPDF treats as an unknown size.
            try
            {
                using (Stream s = File.OpenRead(ImagePath))
                {
                    using (Image img = Image.FromStream(s, false, false))
                    {
                        ImageSize = new Size(img.Width, img.Height);
                    }
                }
            }
            catch
            {
                ImageSize = new Size(0, 0);
            }
        }
    }
}
