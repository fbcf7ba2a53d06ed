/*
 * Describes requested operations as immutable records nested in the abstract Command record, each
 * sealed and carrying only the data that operation needs, so a caller tells cases apart by type
 * and reads their fields. Records compare by value, so two commands of the same case with equal
 * fields are equal.
 */
namespace Tobii.GameHub.Next.Core;

using System;
using Tobii.GameHub.Next.Core.Model;

#nullable disable

[GenerateCoproduct]
public abstract partial record Command
{
    public sealed record LoadGameInfosAsync(
        bool FetchOnline
    ) : Command();

    public sealed record CreateProfileAsync(
        GameSettingsProfile Profile,
        GameSettingsProfileId? ProfileIdToUnbindHotkeyFrom
    ) : Command();

    public sealed record DeleteProfile(
        GameId GameId,
        GameSettingsProfileId ProfileId
    ) : Command();

    public sealed record ExportProfileAsync(
        ExternalGameSettingsProfile Profile,
        string FilePath
    ) : Command();

    public sealed record LoadAllGameSettingsAsync() : Command();

    public sealed record LoadProfileForImportAsync(
        GameId GameId,
        string FilePath,
        GameSettingsProfileId NewId
    ) : Command();

    public sealed record LoadProfilesAsync(
        GameId Id
    ) : Command();

    /// <summary>
    /// Declared without a parameter list, so it has no fields and every instance equals every
    /// other.
    /// </summary>
    public sealed record RunMigrationsAsync : Command;

    public sealed record SaveGameSettingsAsync(
        GameSettings Settings
    ) : Command();

    public sealed record SaveImportedProfileAsync(
        GameSettingsProfile Profile,
        bool HasFeatureMismatch
    ) : Command();

    public sealed record UpdateProfileAsync(
        GameSettingsProfile Profile,
        GameSettingsProfileId? ProfileIdToUnbindHotkeyFrom
    ) : Command();

    public sealed record LoadLastTrackerCapabilityAsync : Command;

    public sealed record SaveLastTrackerCapabilityAsync(
        TrackerCapability TrackerCapability
    ) : Command();

    /// <summary>
    /// Pairs a Message with a TimeSpan, and equality covers both, so the same message with two
    /// different delays gives two unequal commands.
    /// </summary>
    public sealed record DelayedDispatch(
        Message MessageToDispatch,
        TimeSpan Delay
    ) : Command();
}
