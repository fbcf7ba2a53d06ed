/*
 * A one-way converter that halves a double, such as a size, for use in a binding.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Markup;


namespace Tobii.Branding.Utils
{
    public class DoubleToHalfConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Anything that is not a double, and NaN, yields a boxed int 0, not a double.
            if (!(value is double))
                return 0;
            var length = (double)value;
            if (double.IsNaN(length))
                return 0;
            // For example, 48 gives 24; infinities stay infinite.
            return length / 2;
        }


        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
