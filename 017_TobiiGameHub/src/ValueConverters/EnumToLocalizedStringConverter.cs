/*
 * Uses an enum member's name as the resource key for its localized text. ConvertBack scans the
 * members of the binding's target type for one whose text matches.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Tobii.GameHub.ValueConverters
{
    public class EnumToLocalizedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GetResourceFor(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, text equal to the resource "Alphabetical" returns the member whose name
            // is Alphabetical. The first match wins.
            foreach (var enumValue in Enum.GetValues(targetType))
            {
                if ((value?.ToString() ?? null) == Properties.Resources.ResourceManager.GetString(enumValue.ToString()))
                {
                    return enumValue;
                }
            }

            // UnsetValue tells WPF that no member matched, and the source is left unchanged.
            return DependencyProperty.UnsetValue;
        }

        private static string GetResourceFor(object value)
        {
            if (value == null)
            {
                return null;
            }

            // ResourceManager.GetString returns null when no resource has that key.
            return Properties.Resources.ResourceManager.GetString(value.ToString());
        }
    }
}
