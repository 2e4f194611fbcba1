/*
 * Maps a bound value to Collapsed when it is null and to Visible otherwise, so the element takes
 * no layout space until a value exists. Conversion back is ignored.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PictureViewer.Function.PrintDesign.Converts
{
    class NotNullValueToVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
