/*
 * Shows an element when the bound int count is non-zero and hides it when the count is zero. Any
 * non-empty string parameter swaps the two results.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PictureViewer.Function.PrintDesign.Converts
{
    internal class PrintListToVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int, or the cast throws.
            int valInt = (int)value;

            bool invert = false;
            if (string.IsNullOrEmpty(parameter as string) == false)
            {
                invert = true;
            }

            if ( valInt == 0)
            {
                // Hidden, not Collapsed, so the element keeps its layout space while invisible.
                return invert? Visibility.Visible: Visibility.Hidden;
            }
            else
            {
                return invert ? Visibility.Hidden : Visibility.Visible;
            }   
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }    
    }
}
