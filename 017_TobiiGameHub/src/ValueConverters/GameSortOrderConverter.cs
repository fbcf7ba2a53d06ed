/*
 * Converts game sort orders to localized labels and back for WPF bindings. Convert picks one
 * resource string for each of the four orders. ConvertBack tests the incoming text against three
 * of those strings. Anything else, including the Alphabetical label itself, falls through to
 * Alphabetical.
 */
using System;
using System.Windows.Data;
using Tobii.GameHub.Messages;

namespace Tobii.GameHub.ValueConverters
{
    internal class GameSortOrderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // Null shows as blank text, and the enum cast is never reached.
                return string.Empty;
            }

            switch ((GameSortOrder)value)
            {
                case GameSortOrder.Alphabetical:
                    return Properties.Resources.Alphabetical;
                case GameSortOrder.Featured:
                    return Properties.Resources.Featured;
                case GameSortOrder.PublishedDateAscending:
                    return Properties.Resources.PublishedDateAscending;
                case GameSortOrder.PublishedDateDescending:
                    return Properties.Resources.PublishedDateDescending;
                // Values outside the four named orders also display as blank.
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // Null selects Alphabetical, the same default as unmatched text.
                return GameSortOrder.Alphabetical;
            }

            // Matching is exact, so the text must equal the current culture's label. The
            // Alphabetical label needs no test of its own because it reaches the final return.
            var str = value.ToString();
            if (str == Properties.Resources.Featured)
            {
                return GameSortOrder.Featured;
            }
            if (str == Properties.Resources.PublishedDateAscending)
            {
                return GameSortOrder.PublishedDateAscending;
            }
            if (str == Properties.Resources.PublishedDateDescending)
            {
                return GameSortOrder.PublishedDateDescending;
            }

            return GameSortOrder.Alphabetical;
        }
    }
}
