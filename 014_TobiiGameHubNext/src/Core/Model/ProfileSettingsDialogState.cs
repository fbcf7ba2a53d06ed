/*
 * Holds the profile dialog's editing state as an immutable record. CreateNew starts with empty
 * initial and current values, while Edit copies a profile's name and hotkey into both. The
 * computed flags compare current values against initial ones to decide what the dialog may do.
 */
using System.Collections.Immutable;
using System.Linq;

namespace Tobii.GameHub.Next.Core.Model
{
    public record ProfileSettingsDialogState(GameId GameId, GameSettingsProfileId Id, string InitialName,
        string? Name, HotkeySettings? InitialHotkey, HotkeySettings? Hotkey,
        IImmutableList<GameSettingsProfile> AllOtherGameProfiles, bool IsBindingHotkey)
    {
        public bool HasChanges => Name != InitialName || Hotkey != InitialHotkey;

        public bool CanAssignHotkey => !string.IsNullOrEmpty(Name);

        /// <summary>
        /// For CreateNew, Name and InitialName are both empty, so saving stays blocked until a
        /// non-empty name is typed.
        /// </summary>
        public bool CanSave => !string.IsNullOrEmpty(Name) && HasChanges;

        public bool IsEditing => !string.IsNullOrEmpty(InitialName);

        public bool CanDelete => IsEditing;

        public bool CanExport => IsEditing;

        public GameSettingsProfile? FindOtherProfileWithSameHotkeyCombination()
        {
            // An unchanged hotkey is never reported as a clash, so a profile that keeps its own
            // hotkey does not match itself.
            if (Hotkey != InitialHotkey && Hotkey != null)
            {
                return AllOtherGameProfiles.FirstOrDefault(p =>
                    p.Hotkey != null && p.Hotkey.IsSameHotkeyCombination(Hotkey));
            }
            else
            {
                return null;
            }
        }

        public static ProfileSettingsDialogState CreateNew(GameId gameId, GameSettingsProfileId id, IImmutableList<GameSettingsProfile> allGameProfiles)
        {
            return new ProfileSettingsDialogState(gameId, id, string.Empty, string.Empty, default, default, allGameProfiles, false);
        }

        public static ProfileSettingsDialogState Edit(GameSettingsProfile profile, IImmutableList<GameSettingsProfile> allGameProfiles)
        {
            return new ProfileSettingsDialogState(profile.GameId, profile.Id, profile.Name, profile.Name, profile.Hotkey, profile.Hotkey, allGameProfiles, false);
        }
    }
}
