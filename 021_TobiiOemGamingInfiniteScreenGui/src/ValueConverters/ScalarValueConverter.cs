/*
 * Scales a bound number by the binding parameter. Convert multiplies and ConvertBack divides by
 * the same factor, so a two-way binding returns to its source value.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Core;

    /// <summary>
    /// A converter that either multiplies or divides a float value with another float as parameter
    /// </summary>
    public class ScalarValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both value and parameter are parsed from their string form with the binding culture,
            // so text that does not parse in that culture throws a FormatException.
            var val = double.Parse(value.ToString(), culture);
            if (parameter != null)
            {
                // With value 0.5 and parameter "100", the target gets 50.0. With no parameter, the
                // value passes through as a double.
                val *= double.Parse(parameter.ToString(), culture);
            }

            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = double.Parse(value.ToString(), culture);
            if (parameter != null)
            {
                // 50 divided by "100" gives back 0.5. A parameter of 0 yields Infinity or NaN
                // rather than an exception.
                val /= double.Parse(parameter.ToString(), culture);
            }

            return val;
        }
    }
}
