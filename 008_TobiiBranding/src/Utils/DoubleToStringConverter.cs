/*
 * Converts between double and string with the invariant culture, so the decimal point is always
 * '.', whatever the UI language. An optional format string can be given as ConverterParameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace Tobii.Branding.Utils
{
    public class DoubleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-double value, or a target type other than string, returns UnsetValue, so the
            // binding uses its fallback.
            if (value is double)
            {
                var doubleValue = (double)value;
                if (targetType == typeof(string))
                {
                    if (!(parameter is string format))
                        return doubleValue.ToString(CultureInfo.InvariantCulture);

                    // For example, 3.14159 with the parameter "F1" gives "3.1".
                    return doubleValue.ToString(format, CultureInfo.InvariantCulture);
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string stringValue)
            {
                if (targetType == typeof(double) || targetType == typeof(double?))
                {
                    // Only a leading sign and a decimal point are accepted. Whitespace, thousands
                    // separators and exponents make parsing fail, so " 1", "1,000" and "1e3" all
                    // fail.
                    const NumberStyles numberStyle = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;

                    // A failed parse returns a boxed int 0 rather than UnsetValue.
                    return double.TryParse(stringValue, numberStyle, CultureInfo.InvariantCulture, out var parsedDouble)
                        ? parsedDouble
                        : 0;
                }
            }
            return DependencyProperty.UnsetValue;
        }
    }
}
