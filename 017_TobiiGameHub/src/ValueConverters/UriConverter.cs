/*
 * Builds a Uri from the bound value's string form for one-way bindings; a null value, a relative
 * path or malformed text throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Tobii.GameHub.Core;

namespace Tobii.GameHub.ValueConverters
{
    public class UriConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Uri(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
