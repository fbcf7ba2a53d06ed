/*
 * Multiplies a numeric binding value by a factor given as the converter parameter, and ConvertBack
 * divides by it. For example, value 0.5 with parameter "200" displays 100, and 100 converts back
 * to 0.5.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Tobii.GameHub.ValueConverters
{
    public class ScalarValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value goes through ToString and is parsed with the binding culture, so both
            // strings and boxed numbers are accepted.
            var currentValue = double.Parse(value.ToString(), culture);

            if (parameter != null)
            {
                currentValue *= double.Parse(parameter.ToString(), culture);
            }

            return currentValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var currentValue = double.Parse(value.ToString(), culture);

            if (parameter != null)
            {
                // A parameter of 0 makes double division give infinity or NaN rather than throw.
                currentValue /= double.Parse(parameter.ToString(), culture);
            }

            return currentValue;
        }
    }
}
