/*
 * Turns a HeadViewMode value into its localized description text for one-way bindings. None,
 * Direct and Dynamic each return a resource string, any other value returns an empty string, and
 * converting back throws.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Core.Enums;
    using Properties;

    public class HeadViewModeToHeadViewModeDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or is not a HeadViewMode.
            switch ((HeadViewMode) value)
            {
                case HeadViewMode.None:
                    return Resources.HeadViewNoneDescription;

                case HeadViewMode.Direct:
                    return Resources.HeadViewDirectDescription;

                case HeadViewMode.Dynamic:
                    return Resources.HeadViewDynamicDescription;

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
