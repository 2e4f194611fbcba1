/*
 * Two-way multi-converter between a pixel length and millimetres along the paper's longer side,
 * with 600 pixels spanning that whole side. Convert stores the PaperSize from the second input in
 * a field, so ConvertBack, which only receives the edited text, can reverse the formula.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Data;

namespace PictureViewer.Function.PrintDesign.Converts
{
    class PixelSizeToPaperSizeMultiConverter : IMultiValueConverter
    {
        PaperSize paperSize;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (double.TryParse(values[0].ToString(), out double pixel) == false)
            {
                return 0;
            }

            paperSize = values[1] as PaperSize;
            if(paperSize == null)
            {
                return 0;
            }

            //PaperSize.Width的单位是0.01英寸，(单位0.01英寸*1英寸/25.4毫米 * 1000  = 1000/25.4 )
            int w = Math.Max(paperSize.Width, paperSize.Height);
            double mm = (25.4 * w) / 100;
            // For example, a longer side of 1169 gives 296.926 mm, and 300 pixels gives 148.463,
            // returned as the string "148.5".
            double result = pixel * mm / 600;

            return Math.Round(result,1).ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            if (double.TryParse(value as string, out double v) == false || paperSize == null)
            {
                return new object[] { Binding.DoNothing, Binding.DoNothing };
            }

            int w = Math.Max(paperSize.Width, paperSize.Height);
            double mm = (25.4 * w) / 100;
            // Reverses Convert: "148.5" gives 148.5 / 296.926 * 600, about 300.1. Only the first
            // (pixel) source is updated.
            double result = v / mm  * 600;

            return new object[]{ result, Binding.DoNothing };
        }
    }
}
