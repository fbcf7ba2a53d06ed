/*
 * Builds the list of localized labels for every member of an enum type, such as a combo box's item
 * list. The binding value must be a Type. The labels come out in the order Enum.GetValues returns,
 * which is sorted by underlying value. The binding is one-way only.
 */
using System;
using System.Windows.Data;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.ValueConverters
{
    public class EnableModeEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a Type makes the cast yield null, and Enum.GetValues then throws
            // ArgumentNullException.
            var array = Enum.GetValues(value as Type);
            var items = new string[array.Length];

            for (var i = 0; i < array.Length; ++i)
            {
                var enableVal = array.GetValue(i);
                if (enableVal == null)
                {
                    items[i] = string.Empty;
                    continue;
                }

                // Each member is read as an EnableDisableHotkeyMode, so the labels are only
                // meaningful for that enum type. Unknown values get an empty label, which keeps
                // the array the same length as the members.
                switch ((EnableDisableHotkeyMode)enableVal)
                {
                    case EnableDisableHotkeyMode.Toggle:
                        items[i] = Properties.Resources.Toggle;
                        break;
                    case EnableDisableHotkeyMode.HoldToEnable:
                        items[i] = Properties.Resources.HoldToEnable;
                        break;
                    case EnableDisableHotkeyMode.HoldToDisable:
                        items[i] = Properties.Resources.HoldToDisable;
                        break;
                    default:
                        items[i] = string.Empty;
                        break;
                }
            }

            return items;
        }

        /// <summary>
        /// Nothing maps a selected list back to a value, so null is returned.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
