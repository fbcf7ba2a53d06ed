/*
 * Bridges settings from a legacy source into the same paths that normal loads and edits use.
 */
using System.Collections.Immutable;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Toasts;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions {
    public static class LegacyInteropActions {
        public static ActionContext<State, Command> SetDefaultSettings(this ActionContext<State, Command> context,
            IImmutableList<GameSettings> defaultSettings) {
            // Defaults go through the load-completed path, so they overwrite entries with the same
            // Id and keep the rest.
            return context.OnLoadAllGameSettingsCompleted(defaultSettings,
                ImmutableArray<GameId>.Empty);
        }

        public static ActionContext<State, Command> UpdateSettingsFromLegacy(this ActionContext<State, Command> context,
            GameSettings settings) {
            return context.UpdateGameSettings(settings.Id, savedSettings => {
                // Returning the saved object lets UpdateGameSettings see no change and raise no
                // toast, and executable paths are compared as sets, so their order does not
                // matter.
                if (settings.AreFeatureSettingsEqual(savedSettings.FeatureSettings) &&
                    settings.GameExecutablePaths.SetEquals(savedSettings.GameExecutablePaths) &&
                    settings.IsEnabled == savedSettings.IsEnabled) {
                    return savedSettings;
                }
                else {
                    // The legacy values win except for the profile ids and current profile, which
                    // stay as saved.
                    return settings with {ProfileIds = savedSettings.ProfileIds, CurrentProfileId = savedSettings.CurrentProfileId};
                }
            });
        }
    }
}
