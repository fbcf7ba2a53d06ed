/*
 * Connects game settings and profile storage to the message loop. Each method runs one call on the
 * game settings service through the effect context and turns the outcome into a Message. Success
 * messages carry what the receiver needs to update state, such as an id, the saved profile, or
 * loaded collections turned into immutable arrays. Where an onError mapping is given, the failure
 * becomes a matching Failed message, and all but the settings-save failure carry the exception.
 * DeleteProfile alone is synchronous and uses Execute instead of ExecuteAsync.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Core.ServiceInterfaces;

namespace Tobii.GameHub.Next.Core.Effects;

public static class GameSettingsEffects
{
    /// <summary>
    /// Only completion is reported, because the success mapping takes no result from the service
    /// call.
    /// </summary>
    public static Task RunMigrationsAsync(EffectContext<IGameSettingsService, Message> context) =>
        context.ExecuteAsync(service => service.RunMigrationsAsync(),
            onSuccess: () => new Message.OnRunMigrationsCompleted());

    /// <summary>
    /// The loaded settings and the ids of the games that fell back to defaults are reported
    /// separately.
    /// </summary>
    public static Task LoadAllGameSettingsAsync(EffectContext<IGameSettingsService, Message> context)
        => context.ExecuteAsync(
            service => service.LoadAllGameSettingsAsync(),
            onSuccess: result => new Message.OnLoadAllGameSettingsCompleted(result.Loaded.ToImmutableArray(), result.Defaulted.ToImmutableArray()));

    /// <summary>
    /// The settings id is taken from the argument, so both outcomes name the settings whose save
    /// finished. The failure message does not carry the exception.
    /// </summary>
    public static Task SaveGameSettingsAsync(EffectContext<IGameSettingsService, Message> context,
        GameSettings settings)
        => context.ExecuteAsync(
            service => service.SaveGameSettingsAsync(settings),
            onSuccess: () => new Message.OnSaveGameSettingsSucceeded(settings.Id),
            onError: _ => new Message.OnSaveGameSettingsFailed(settings.Id));

    /// <summary>
    /// The requested id is added to the result message because only the profiles and the invalid
    /// count are read from the service result. This lets the receiver link them to the right game.
    /// </summary>
    public static Task LoadProfilesAsync(EffectContext<IGameSettingsService, Message> context, GameId id)
    {
        return context.ExecuteAsync(service => service.LoadProfilesAsync(id),
            onSuccess: result => new Message.OnLoadAllProfilesCompleted(id,
                result.Profiles.ToImmutableArray(),
                result.InvalidCount));
    }

    /// <summary>
    /// Create and update both store the profile through SaveProfileAsync and differ only in their
    /// messages. The optional profile id to unbind a hotkey from is passed through unchanged to the
    /// message.
    /// </summary>
    public static Task CreateProfileAsync(
        EffectContext<IGameSettingsService, Message> context,
        GameSettingsProfile profile,
        GameSettingsProfileId? profileIdToUnbindHotkeyFrom)
    {
        return context.ExecuteAsync(service => service.SaveProfileAsync(profile),
            onSuccess: () => new Message.OnCreateProfileSucceeded(profile, profileIdToUnbindHotkeyFrom),
            onError: exception => new Message.OnCreateProfileFailed(profile, exception));
    }


    /// <summary>
    /// This is the same save call as CreateProfileAsync. The separate Update messages let the
    /// receiver tell an edit from a new profile.
    /// </summary>
    public static Task UpdateProfileAsync(
        EffectContext<IGameSettingsService, Message> context,
        GameSettingsProfile profile,
        GameSettingsProfileId? profileIdToUnbindHotkeyFrom)
    {
        return context.ExecuteAsync(service => service.SaveProfileAsync(profile),
            onSuccess: () => new Message.OnUpdateProfileSucceeded(profile, profileIdToUnbindHotkeyFrom),
            onError: exception => new Message.OnUpdateProfileFailed(profile, exception));
    }

    /// <summary>
    /// The save call does not use hasFeatureMismatch; it is only passed on to the success message.
    /// The failure message carries the profile's game id instead of the profile.
    /// </summary>
    public static Task SaveImportedProfileAsync(
        EffectContext<IGameSettingsService, Message> context,
        GameSettingsProfile profile,
        bool hasFeatureMismatch)
    {
        return context.ExecuteAsync(service => service.SaveProfileAsync(profile),
            onSuccess: () => new Message.OnSaveImportedProfileSucceeded(profile, hasFeatureMismatch),
            onError: exception => new Message.OnSaveImportedProfileFailed(profile.GameId, exception));
    }

    /// <summary>
    /// Because it calls Execute, there is nothing to await. Both messages name the profile by its
    /// id only, without the game id.
    /// </summary>
    public static void DeleteProfile(EffectContext<IGameSettingsService, Message> context, GameId gameId,
        GameSettingsProfileId profileId)
    {
        context.Execute(service => service.DeleteProfile(gameId, profileId),
            onSuccess: () => new Message.OnDeleteProfileSucceeded(profileId),
            onError: exception => new Message.OnDeleteProfileFailed(profileId, exception));
    }

    /// <summary>
    /// Only the file path reaches the service. The caller's gameId and the new id chosen in advance
    /// are attached to the success message, together with the loaded profile and its suggested
    /// name.
    /// </summary>
    public static Task LoadProfileForImportAsync(
        EffectContext<IGameSettingsService, Message> context,
        GameId gameId,
        string filePath,
        GameSettingsProfileId newId)
    {
        return context.ExecuteAsync(service => service.LoadProfileForImportAsync(filePath),
            onSuccess: result => new Message.OnLoadProfileForImportSucceeded(gameId, result.Profile, result.SuggestedName, newId),
            onError: exception => new Message.OnLoadProfileForImportFailed(gameId, exception));
    }

    /// <summary>
    /// Both outcomes are keyed by the exported profile's game id.
    /// </summary>
    public static Task ExportProfileAsync(
        EffectContext<IGameSettingsService, Message> context,
        ExternalGameSettingsProfile profile,
        string filePath)
    {
        return context.ExecuteAsync(service => service.ExportProfileAsync(profile, filePath),
            onSuccess: () => new Message.OnExportProfileSucceeded(profile.GameId),
            onError: exception => new Message.OnExportProfileFailed(profile.GameId, exception));
    }
}
