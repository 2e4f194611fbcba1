/*
 * Two-way converter that yields true when the bound value equals the converter parameter. It
 * writes the parameter back only when the target becomes true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PictureViewer.Function.PrintDesign.Converts
{
    public class EnumEqualsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.Equals(parameter) == true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? parameter : Binding.DoNothing;
        }
    }
}
