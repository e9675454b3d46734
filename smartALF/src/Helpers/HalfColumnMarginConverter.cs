/*
 * Converts a double width into equal left and right margins of one twelfth of that width, and any
 * other input into zero margins. Only one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace smartALF.Helpers
{
    public class HalfColumnMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                var width = (double)value;
                // A width of 120 gives a gap of 20 and margins of 10 on each side.
                var gap = width / 6;
                return new Thickness(gap / 2, 0, gap / 2, 0);
            }
            return new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
