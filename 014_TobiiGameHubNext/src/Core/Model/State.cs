/*
 * Defines the immutable application state and lookup helpers over it. SelectCurrentProfile chains
 * both dictionaries by following a game's CurrentProfileId into the profile dictionary.
 */
using System.Collections.Immutable;

namespace Tobii.GameHub.Next.Core.Model
{
    public static class Selectors
    {
        /// <summary>
        /// Returns null rather than an empty list when the game has no settings entry, so callers
        /// can tell a missing game apart from one with no profiles.
        /// </summary>
        public static IImmutableList<GameSettingsProfileId>? SelectProfileIds(this State state, GameId gameId)
        {
            if (state.GameSettings.TryGetValue(gameId, out var settings))
                return settings.ProfileIds;
            else
                return null;
        }

        public static GameSettingsProfile? SelectProfile(this State state, GameSettingsProfileId id)
        {
            if (state.GameSettingsProfiles.TryGetValue(id, out var profile))
                return profile;
            else
                return null;
        }

        public static GameSettingsProfile? SelectCurrentProfile(this State state, GameId gameId)
        {
            // The result is null in three cases: there are no settings for the game, no current
            // profile id is set, or the id is absent from the profile dictionary.
            if (state.GameSettings.TryGetValue(gameId, out var settings) && settings.CurrentProfileId is { } id)
                if (state.GameSettingsProfiles.TryGetValue(id, out var profile))
                    return profile;
            return null;
        }
    }

    public sealed record State(IImmutableDictionary<GameId, GameInfo> GameInfos, TrackerStatus TrackerStatus,
        IImmutableDictionary<GameId, GameSettings> GameSettings, IImmutableSet<GameId> CurrentlySavingSettings,
        IImmutableDictionary<GameSettingsProfileId, GameSettingsProfile> GameSettingsProfiles,
        IImmutableList<HotkeyBinding> HotkeyBindings,
        GameId? ActiveGameId, GameId? SelectedGameId,
        ProfileSettingsDialogState? ProfileSettingsDialogState, ToastState ToastState)
    {
        /// <summary>
        /// Starting state: every collection is empty, no tracker is connected, and there is no
        /// active or selected game and no open dialog.
        /// </summary>
        public static readonly State Initial = new State(
            ImmutableDictionary<GameId, GameInfo>.Empty, TrackerStatus.NoTrackerConnected,
            ImmutableDictionary<GameId, GameSettings>.Empty, ImmutableHashSet<GameId>.Empty,
            ImmutableDictionary<GameSettingsProfileId, GameSettingsProfile>.Empty,
            ImmutableArray<HotkeyBinding>.Empty, null, null, null, ToastState.Initial);
    }
}
