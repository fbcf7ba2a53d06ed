/*
 * Exporting converts the stored profile with ToExternalGameSettingsProfile and issues
 * Command.ExportProfileAsync with the target path. The result handlers touch no state and only
 * push a toast for the game. The success toast lasts three seconds, and the failure toast carries
 * the exception message with PushToast's default interval.
 */
using System;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Toasts;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions.Profiles
{
  // Notes: ADR 18 (11)
  public static class ProfileExportActions
  {
    internal static ActionContext<State, Command> ExportProfile(this ActionContext<State, Command> context, GameSettingsProfileId profileId, string filePath)
    {
      // An unknown profile id throws before any command is issued.
      if (!context.State.GameSettingsProfiles.TryGetValue(profileId, out var profile))
      {
        throw new InvalidOperationException();
      }

      var externalProfile = profile.ToExternalGameSettingsProfile();

      return context.WithCommand(new Command.ExportProfileAsync(externalProfile, filePath));
    }

    public static ActionContext<State, Command> OnExportProfileSucceeded(this ActionContext<State, Command> context, GameId gameId) =>
      context.PushToast(gameId, new ToastInfo.ProfileExported(), TimeSpan.FromSeconds(3));

    public static ActionContext<State, Command> OnExportProfileFailed(this ActionContext<State, Command> context, GameId gameId, Exception exception) =>
      context.PushToast(gameId, new ToastInfo.ProfileExportFailed(exception.Message));
  }
}
