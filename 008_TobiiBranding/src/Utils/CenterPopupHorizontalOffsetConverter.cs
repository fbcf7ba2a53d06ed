/*
 * A multi-binding converter that returns a horizontal offset which centres a popup on its target.
 * The offset is half the target width, from values[0], minus half the popup width, from values[1].
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Linq;


namespace Tobii.Branding.Utils
{
    public class CenterPopupHorizontalOffsetConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // If either binding is unset, the converter returns NaN instead of a number.
            if (values.FirstOrDefault(value => Equals(value, DependencyProperty.UnsetValue)) != null)
                return Double.NaN;

            var targetWidth = (double)values[0];
            var popUpWidth = (double)values[1];
            // Both values are expected to be boxed doubles; for example, 300 and 100 give 150 − 50
            // = 100.
            return targetWidth * 0.5 - popUpWidth * 0.5;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
