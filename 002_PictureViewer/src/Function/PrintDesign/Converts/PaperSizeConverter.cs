/*
 * One-way converter from a size in hundredths of an inch to whole millimetres.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PictureViewer.Function.PrintDesign.Converts
{
    /// <summary>
    /// mm 尺寸转换
    /// </summary>
    class PaperSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int or the cast throws. For example, 827 gives
            // 25.4*827/100 = 210.058, which rounds to 210.
            int v = (int)value;
            if (v != 0)
            {
                return Math.Round((25.4*v)/100);
            }
            else
            {
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
