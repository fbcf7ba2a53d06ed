/*
 * Turns hotkey enable modes into localized display text for WPF bindings and turns that text back
 * into a mode. Convert looks up one resource string for each of the three modes. ConvertBack
 * compares the incoming text with those same resource strings. Text that matches none of them, and
 * null, come back as Toggle.
 */
using System;
using Tobii.GameHub.Next.Core.Model;
using System.Windows.Data;

namespace Tobii.GameHub.ValueConverters
{
    public class EnableModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null binding value shows as blank text, and the enum cast below is never reached.
            if (value == null)
            {
                return string.Empty;
            }

            switch ((EnableDisableHotkeyMode)value)
            {
                case EnableDisableHotkeyMode.Toggle:
                    return Properties.Resources.Toggle;
                case EnableDisableHotkeyMode.HoldToEnable:
                    return Properties.Resources.HoldToEnable;
                case EnableDisableHotkeyMode.HoldToDisable:
                    return Properties.Resources.HoldToDisable;
                // An enum value outside the three named modes also shows as blank.
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // Null falls back to Toggle, the same default used for text that matches nothing.
                return EnableDisableHotkeyMode.Toggle;
            }

            // Matching uses exact string equality against the current resource text, so only the
            // exact localized label selects a mode.
            var str = value.ToString();
            if (str == Properties.Resources.HoldToDisable)
            {
                return EnableDisableHotkeyMode.HoldToDisable;
            }
            if (str == Properties.Resources.HoldToEnable)
            {
                return EnableDisableHotkeyMode.HoldToEnable;
            }

            return EnableDisableHotkeyMode.Toggle;
        }
    }
}
