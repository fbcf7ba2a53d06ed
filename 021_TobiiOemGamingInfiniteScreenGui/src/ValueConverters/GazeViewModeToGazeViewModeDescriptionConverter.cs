/*
 * Turns a GazeViewMode value into its localized description text for one-way bindings. Each of the
 * four known modes returns a resource string, any other value returns an empty string, and
 * converting back throws.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Core.Enums;
    using Properties;

    public class GazeViewModeToGazeViewModeDescriptionConverter : IValueConverter
    {
        public static string ShowDescription = "Description";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or is not a GazeViewMode.
            switch ((GazeViewMode) value)
            {
                case GazeViewMode.None:
                    return Resources.GazeViewNoneDescription;

                case GazeViewMode.Direct:
                    return Resources.GazeViewDirectDescription;

                case GazeViewMode.Dynamic:
                    // Dynamic is paired with the extended-view description resource.
                    return Resources.GazeViewExtendedViewDescription;

                case GazeViewMode.Free:
                    return Resources.GazeViewFreeViewDescription;

                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
