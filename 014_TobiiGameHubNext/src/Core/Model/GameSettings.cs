/*
 * Immutable per-game settings whose methods each return a modified copy via with, keeping the
 * profile id list, the current profile id and the active feature settings in step as profiles are
 * loaded, added, removed or applied. When the current profile disappears, the fallback is the
 * remaining profile whose name sorts first, or null if none is left.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

namespace Tobii.GameHub.Next.Core.Model;

public sealed record GameSettings(GameId Id,
    IImmutableSet<string> GameExecutablePaths,
    bool IsEnabled,
    IImmutableDictionary<FeatureId, FeatureSettings> FeatureSettings,
    IImmutableList<GameSettingsProfileId> ProfileIds,
    GameSettingsProfileId? CurrentProfileId)
{
    public bool AreFeatureSettingsEqual(IImmutableDictionary<FeatureId, FeatureSettings> featureSettings)
    {
        if (featureSettings is null) return false;

        if (ReferenceEquals(featureSettings, this.FeatureSettings)) return true;

        // Both sides are sorted by key Value and only the values are compared pairwise with
        // FeatureSettingsComparer, so enumeration order does not matter and differing counts give
        // false.
        return featureSettings.OrderBy(static kvp => kvp.Key.Value).Select(static kvp => kvp.Value).SequenceEqual(this.FeatureSettings.OrderBy(static kvp => kvp.Key.Value).Select(static kvp => kvp.Value), new FeatureSettingsComparer());
    }

    public GameSettings OnProfilesLoaded(IImmutableList<GameSettingsProfile> profiles)
    {
        var profileIds = ImmutableArray.ToImmutableArray(profiles.Select(static p => p.Id));
        var firstProfile = profiles.OrderBy(static p => p.Name).FirstOrDefault();

        var changedState = this with
        {
            ProfileIds = ProfileIds.ToHashSet().SetEquals(profileIds) ? ProfileIds : profileIds,
            CurrentProfileId = CurrentProfileId is { } currentId && profileIds.Contains(currentId)
                ? currentId
                : firstProfile?.Id
        };

        return changedState;
    }

    public GameSettings AddProfile(GameSettingsProfile profile)
    {
        return this with
        {
            ProfileIds = this.ProfileIds.Add(profile.Id),
            CurrentProfileId = profile.Id
        };
    }

    public GameSettings RemoveProfile(GameSettingsProfileId profileId,
        IImmutableDictionary<GameSettingsProfileId, GameSettingsProfile> allRemainingProfiles)
    {
        var ids = this.ProfileIds.Remove(profileId);

        var firstProfile =
            ids
                .Select(id => allRemainingProfiles[id])
                .OrderBy(static p => p.Name)
                .FirstOrDefault();

        var state = this with
        {
            ProfileIds = ids,
            CurrentProfileId = this.CurrentProfileId != profileId &&
                               this.CurrentProfileId is { } currentId &&
                               ids.Contains(currentId)
                ? currentId
                : firstProfile?.Id
        };

        return state;
    }

    public GameSettings ApplyProfile(GameSettingsProfile profile)
    {
        return this with
        {
            CurrentProfileId = profile.Id,
            FeatureSettings = profile.FeatureSettings
        };
    }
}
