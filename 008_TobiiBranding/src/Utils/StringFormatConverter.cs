/*
 * A one-way converter that formats a bound value with a composite format string passed as
 * ConverterParameter.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace Tobii.Branding.Utils
{
    public class StringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (parameter is string formatString)
            {
                // The format uses the binding's culture; for example, "{0:N0} items" with 1234
                // gives "1,234 items" in English.
                return string.Format(culture, formatString, value);
            }

            // Without a format string, a null value returns null.
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
