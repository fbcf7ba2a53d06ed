using System;
using System.Windows.Data;


namespace Tobii.Branding.Utils
{
    public class MultiplyDoubleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both values must be doubles; an unset or other value yields UnsetValue so the binding falls back.
            if (!(values[0] is double) || !(values[1] is double))
                return System.Windows.DependencyProperty.UnsetValue;
            return ((double)values[0]) * ((double)values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
