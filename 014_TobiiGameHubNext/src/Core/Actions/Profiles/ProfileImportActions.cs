/*
 * Importing runs as a chain. LoadProfileForImport issues a load command. Its success handler
 * builds a new profile from the file, and if the file shares any feature with the game it issues
 * SaveImportedProfileAsync. Only the save's success handler writes the profile into state, makes
 * it current, copies its feature settings to the game and rebuilds the game's hotkey bindings.
 * Every failure path only pushes a toast.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Toasts;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions.Profiles
{
  // Notes: ADR 18 (11)
  public static class ProfileImportActions
  {
    internal static ActionContext<State, Command> LoadProfileForImport(
      this ActionContext<State, Command> context,
      GameId gameId,
      string filePath,
      GameSettingsProfileId newId) =>
      context.WithCommand(new Command.LoadProfileForImportAsync(gameId, filePath, newId));

    public static ActionContext<State, Command> OnLoadProfileForImportSucceeded(
      this ActionContext<State, Command> context,
      GameId gameId,
      ExternalGameSettingsProfile externalProfile,
      string suggestedName,
      GameSettingsProfileId newId)
    {
      var state = context.State;

      if (!state.GameSettings.TryGetValue(gameId, out var gameSettings))
      {
        throw new InvalidOperationException();
      }

      var profileId = newId;

      // Example: the game has features A, B and C, and the file has B, C and D, so the common
      // features are B and C.
      var commonFeatures = gameSettings.FeatureSettings.Keys
        .Intersect(externalProfile.FeatureSettings.Keys)
        .ToList();

      // Load only features that are available
      var featureSettings = commonFeatures.Aggregate(
        gameSettings.FeatureSettings,
        (acc, id) => acc.SetItem(id, externalProfile.FeatureSettings[id]));

      // These are the names of the game's existing profiles. Indexing throws if a listed id is
      // absent from GameSettingsProfiles.
      var existingNames = gameSettings.ProfileIds.Select(id => state.GameSettingsProfiles[id].Name).ToList();

      var profile = new GameSettingsProfile(
        Id: profileId,
        GameId: gameId,
        Name: GameSettingsProfile.MakeUniqueName(suggestedName, existingNames),
        Hotkey: null,
        FeatureSettings: featureSettings);

      // Only the game's features missing from the file count as a mismatch. Extra features in the
      // file are ignored, so the example gives 2 != 3, which is true.
      var hasFeatureMismatch = commonFeatures.Count != gameSettings.FeatureSettings.Count;

      // If no feature is shared, the built profile is discarded and nothing is saved.
      if (commonFeatures.Count == 0)
      {
        return context.PushToast(gameId, new ToastInfo.ProfileNotImported());
      }

      return context.WithCommand(new Command.SaveImportedProfileAsync(profile, hasFeatureMismatch));
    }

    public static ActionContext<State, Command> OnLoadProfileForImportFailed(this ActionContext<State, Command> context, GameId gameId, Exception exception) =>
      context.PushToast(gameId, new ToastInfo.ProfileImportFailed(exception.Message));

    public static ActionContext<State, Command> OnSaveImportedProfileSucceeded(this ActionContext<State, Command> context, GameSettingsProfile profile, bool hasFeatureMismatch)
    {
      var state = context.State;

      var toastInfo = hasFeatureMismatch
        ? (ToastInfo)new ToastInfo.ProfilePartiallyImported()
        : new ToastInfo.ProfileImported();

      // The profile is added to state first, so UpdateProfileHotkeys below sees it among the
      // game's profiles.
      var newState = state with { GameSettingsProfiles = state.GameSettingsProfiles.SetItem(profile.Id, profile) };

      // A partial import toast has no interval, so it stays until it is dismissed, while a full
      // import toast lasts three seconds.
      var displayInterval = hasFeatureMismatch
        ? (TimeSpan?)null
        : TimeSpan.FromSeconds(3);

      return context
        .WithState(newState)
        .DismissToastsForGame(profile.GameId, info => info is ToastInfo.ProfileToastInfo)
        .UpdateGameSettings(profile.GameId, s => s with
        {
          ProfileIds = s.ProfileIds.Add(profile.Id),
          CurrentProfileId = profile.Id,
          FeatureSettings = profile.FeatureSettings
        })
        .UpdateProfileHotkeys(profile.GameId)
        .PushToast(profile.GameId, toastInfo, displayInterval);
    }

    public static ActionContext<State, Command> OnSaveImportedProfileFailed(this ActionContext<State, Command> context, GameId gameId, Exception exception) =>
      context.PushToast(gameId, new ToastInfo.ProfileImportFailed(exception.Message));
  }
}
