/*
 * Writes the drawing held by a CAD editor control to a file, choosing the format from the file
 * name's extension. SaveToFile picks an exporter: DXF, DWG, PDF and SVG go through library
 * exporters built from the editor's image, while raster and metafile extensions go to SaveAsImage,
 * which renders through the image's painter. SaveAsImage changes the painter settings and the
 * curve detail for the export and puts both back in a finally block, so they are restored even
 * when the export throws.
 */
using CADImport.CADImportControls;
using CADImport.Export;
using CADImport.Export.DirectCADtoDXF;
using CADImport.Export.Formats;
using System;
using System.Drawing.Imaging;
using System.IO;

namespace PictureViewer.Converter.Helper
{
    public static class CadHelper
    {
        /// <summary>
        /// Returns true once the chosen branch finishes and false when anything inside throws; the
        /// exception itself is dropped. An extension that matches none of the cases writes nothing
        /// and still returns true. filterIndex matters only for DXF.
        /// </summary>
        public static bool SaveToFile(CADEditorControl cADEditor, string fileName, int filterIndex = 1)
        {
            try
            {
                // Only the extension, with its leading dot as Path.GetExtension returns it,
                // decides the format; the file contents are not examined.
                CADImport.FileFormat format = CADImport.CADConst.GetFileFotmat(Path.GetExtension(fileName));
                System.Drawing.Imaging.ImageFormat fmt = System.Drawing.Imaging.ImageFormat.Bmp;
                switch (format)
                {
                    case CADImport.FileFormat.DXF:
                        CADtoDXF dxfExporter = new CADtoDXF(cADEditor?.Image);
                        // filterIndex 1 selects DXF R12 and 2 selects R13; any other value leaves
                        // the exporter's own version setting.
                        switch (filterIndex)
                        {
                            case 1:
                                dxfExporter.Version = CADImport.DWGVersion.R12;
                                break;

                            case 2:
                                dxfExporter.Version = CADImport.DWGVersion.R13;
                                break;
                        }
                        dxfExporter.SaveToFile(fileName);
                        break;

                    case CADImport.FileFormat.DWG:
                        CADImport.Export.CADtoDWG.SaveAsDWG(cADEditor?.Image, fileName);
                        break;

                    case CADImport.FileFormat.BMP:
                        SaveAsImage(cADEditor, fileName, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;

                    case CADImport.FileFormat.JPG:
                    case CADImport.FileFormat.JPEG:
                        SaveAsImage(cADEditor, fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;

                    case CADImport.FileFormat.TIF:
                    case CADImport.FileFormat.TIFF:
                        SaveAsImage(cADEditor, fileName, System.Drawing.Imaging.ImageFormat.Tiff);
                        break;

                    case CADImport.FileFormat.GIF:
                        SaveAsImage(cADEditor, fileName, System.Drawing.Imaging.ImageFormat.Gif);
                        break;

                    case CADImport.FileFormat.PNG:
                        SaveAsImage(cADEditor, fileName, System.Drawing.Imaging.ImageFormat.Png);
                        break;

                    case CADImport.FileFormat.EMF:
                        SaveAsImage(cADEditor, fileName, System.Drawing.Imaging.ImageFormat.Emf);
                        break;

                    case CADImport.FileFormat.WMF:
                        SaveAsImage(cADEditor, fileName, System.Drawing.Imaging.ImageFormat.Wmf);
                        break;
                    case CADImport.FileFormat.PDF:
                        {
                            CADToPDF exporter = new CADToPDF(cADEditor?.Image);
                            try
                            {
                                exporter.SaveToFile(fileName);
                            }
                            finally
                            {
                                // Dispose runs in finally, so the exporter is released even when
                                // SaveToFile throws; the outer catch then turns that exception
                                // into false.
                                exporter.Dispose();
                                exporter = null;
                            }
                        }
                        break;
                    case CADImport.FileFormat.SVG:
                        {
                            CADtoSVGFrame exporter = new CADtoSVGFrame(cADEditor?.Image);
                            // Create truncates, so no old bytes of an existing longer file stay at
                            // the end.
                            using (FileStream fs = new FileStream(fileName, FileMode.Create))
                            {
                                StreamWriter sw = new StreamWriter(fs);
                                exporter.SaveToStream(sw.BaseStream);
                            }
                        }
                        break;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Renders the editor that loaded the drawing to fileName in imageFormat; nothing is written
        /// when the editor is null or the size dialog is cancelled.
        /// </summary>
        private static void SaveAsImage(CADEditorControl CADEditor, string fileName, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            // With no editor there is nothing to render, and SaveToFile still returns true.
            if (CADEditor == null)
            {
                return;
            }
            CADImport.DRect dRect = new CADImport.DRect(0, 0, CADEditor.ImageRectangleF.Width, CADEditor.ImageRectangleF.Height);
            // A disabled editor asks the user for the output size through its raster size form,
            // seeded with the full image rectangle, and the size picked there replaces dRect. An
            // enabled editor keeps the full image size and shows no dialog.
            if (!CADEditor.Enabled)
            {
                dRect = new CADImport.DRect(0, 0, CADEditor.ImageRectangleF.Width, CADEditor.ImageRectangleF.Height);
                CADEditor.SetRasterSizeForm.Image = CADEditor.Image;
                CADEditor.SetRasterSizeForm.CurrentSize = dRect;
                CADEditor.SetRasterSizeForm.SaveFileName = fileName;
                if (CADEditor.SetRasterSizeForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                dRect = CADEditor.SetRasterSizeForm.SizeImage;
            }
            // The curve detail is saved here and restored in finally, because it is overwritten
            // below to suit the export size.
            int numberOfPartsInCircle = CADEditor.Image.NumberOfPartsInCircle;
            // SaveParams pairs with RestoreParams in finally, so the colour and background changes
            // below last only for this export.
            CADEditor.Image.Painter.Settings.SaveParams();
            CADEditor.Image.Painter.Settings.DefaultColor = System.Drawing.Color.Black.ToArgb();
            // Metafiles get a transparent, hidden background and raster formats a white, shown
            // one; the drawing colour is black for both.
            if (imageFormat == System.Drawing.Imaging.ImageFormat.Emf || imageFormat == System.Drawing.Imaging.ImageFormat.Wmf)
            {
                CADEditor.Image.Painter.Settings.BackgroundColor = System.Drawing.Color.Transparent.ToArgb();
                CADEditor.Image.Painter.Settings.IsShowBackground = false;
            }
            else
            {
                CADEditor.Image.Painter.Settings.BackgroundColor = System.Drawing.Color.White.ToArgb();
                CADEditor.Image.Painter.Settings.IsShowBackground = true;
            }
            try
            {
                // Curve detail is derived from the size of the target rectangle.
                CADEditor.Image.NumberOfPartsInCircle = CADImport.CADConst.SetNumberOfPartsInCurve(dRect);
                // The enabled path also passes the editor's client rectangle; the disabled path
                // renders from dRect alone. Raster output in both paths uses the pixel format held
                // by the size form.
                if (CADEditor.Enabled)
                {
                    if (imageFormat == System.Drawing.Imaging.ImageFormat.Emf || imageFormat == System.Drawing.Imaging.ImageFormat.Wmf)
                    {
                        CADEditor.Image.ExportToMetafile(fileName, dRect, CADEditor.ClientRectangle);
                    }
                    else
                    {
                        CADEditor.Image.SaveToFile(fileName, imageFormat, dRect, CADEditor.ClientRectangle, CADEditor.SetRasterSizeForm.ImagePixelFormat);
                    }
                }
                else if (imageFormat == System.Drawing.Imaging.ImageFormat.Emf || imageFormat == System.Drawing.Imaging.ImageFormat.Wmf)
                {
                    CADEditor.Image.ExportToMetafile(fileName, dRect);
                }
                else
                {
                    CADEditor.Image.SaveToFile(fileName, imageFormat, dRect, CADEditor.SetRasterSizeForm.ImagePixelFormat);
                }
            }
            finally
            {
                CADEditor.Image.NumberOfPartsInCircle = numberOfPartsInCircle;
                CADEditor.Image.Painter.Settings.RestoreParams();
            }
        }
    }
}
