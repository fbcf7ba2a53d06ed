/*
 * Turns a toast message object into its localized text for a one-way binding. Each toast kind is
 * matched by type. For kinds that carry a profile name, the object is deconstructed and the name
 * is formatted into the matching resource string. Unknown values produce
 * DependencyProperty.UnsetValue, so the binding falls back to its FallbackValue or to the
 * property's default.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using static Tobii.GameHub.Next.Core.Model.ToastInfo;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ValueConverters
{
    public class ToastInfoToMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                // Patterns with a discard match on the type alone and return the resource text
                // unchanged.
                case ProfileCreated _:
                    return Resources.ProfileCreated;

                // Positional patterns rely on the toast type's deconstruction. The single element
                // is inserted by string.Format, which uses the thread's current culture rather
                // than the culture argument.
                case ProfileCreatedWithHotkeyUnassigned (var profileName):
                    return string.Format(Resources.ProfileCreatedWithHotkeyUnassigned, profileName);

                case ProfileCreationFailed (var profileName):
                    return string.Format(Resources.ProfileCreationFailed, profileName);

                case ProfileUpdated _:
                    return Resources.ProfileUpdated;

                case ProfileUpdatedWithHotkeyUnassigned (var profileName):
                    return string.Format(Resources.ProfileUpdatedWithHotkeyUnassigned, profileName);

                case ProfileUpdateFailed (var profileName):
                    return string.Format(Resources.ProfileUpdateFailed, profileName);

                case ProfileExported _:
                    return Resources.ProfileExported;

                case ProfileExportFailed (var profileName):
                    return string.Format(Resources.ProfileExportFailed, profileName);

                case ProfileImported _:
                    return Resources.ProfileImported;

                case ProfilePartiallyImported _:
                    return Resources.AllFeaturesFromProfileDoesNotMatchApplication;

                case ProfileNotImported _:
                    return Resources.NoFeaturesFromProfileMatchesApplication;

                case ProfileImportFailed (var profileName):
                    return string.Format(Resources.ProfileImportFailed, profileName);

                case SettingsChangedFromProfile _:
                    return Resources.SettingsHaveChangedFromProfile;

                // Only the first of the two deconstructed elements is used in the text.
                case DeleteProfileConfirmation (var profileName, _):
                    return string.Format(Resources.DeleteProfileConfirmation, profileName);

                case ProfileDeleted _:
                    return Resources.ProfileDeleted;

                case ProfileDeleteFailed (var profileName):
                    return string.Format(Resources.ProfileDeleteFailed, profileName);

                default:
                    return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Toast text cannot be mapped back, so a two-way binding fails here.
            throw new NotImplementedException();
        }
    }
}
