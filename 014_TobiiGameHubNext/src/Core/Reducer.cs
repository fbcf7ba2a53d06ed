/*
 * Implements the app's state updates as pure functions over ActionContext<State, Command>. Init
 * builds the starting context, and Update sends each incoming Message to the matching handler in
 * the Actions classes, passing along the fields that message carries. Each handler takes the
 * current context and returns a new one. State changes and any follow-up commands therefore travel
 * together as the return value rather than being carried out here. Callers must start from Init's
 * result and feed every returned context into the next Update call; otherwise earlier changes and
 * queued commands are lost.
 */
using AbreVinci.Embryo.Core;
using JetBrains.Annotations;
using Tobii.GameHub.Next.Core.Actions;
using Tobii.GameHub.Next.Core.Actions.Profiles;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core
{
    /// <summary>
    /// Stateless holder: all data lives in the context passed in and returned. Update is an
    /// extension method, so updates can be chained as context.Update(first).Update(second), with
    /// each call seeing the previous result.
    /// </summary>
    public static class Reducer
    {
        /// <summary>
        /// JetBrains [Pure] marks the method as free of side effects, so analyzers warn when a
        /// caller ignores the result. Here, ignoring the returned context means the update never
        /// takes effect.
        /// </summary>
        [Pure]
        public static ActionContext<State, Command> Init()
        {
            // The load-last-tracker-capability command is attached to the very context that
            // carries State.Initial, so the initial state and the first command are returned
            // together. If WithCommand were removed, startup would still produce the initial
            // state, but this code would request no capability load.
            return new ActionContext<State, Command>(State.Initial)
                .WithCommand(new Command.LoadLastTrackerCapabilityAsync());
        }

        /// <summary>
        /// Switches on the message's runtime type, and the first matching arm wins. Each arm
        /// forwards only the fields its handler needs. For example, Message.SelectGame with GameId
        /// g becomes NavigationActions.SelectGame(context, g), and ActivateGame passes m.GameId
        /// while DeactivateGame passes nothing. The toast arms are written with the Actions.Toasts
        /// prefix to reach those handler classes. Type patterns never match null, so a null message
        /// falls through to the discard arm, just as an unlisted Message type does. Both return the
        /// same context unchanged with no error. A new message type that lacks an arm is therefore
        /// silently ignored.
        /// </summary>
        [Pure]
        public static ActionContext<State, Command> Update(
            this ActionContext<State, Command> context, Message message) =>
            message switch
            {
                Message.ActivateGame m => GameActivationActions.ActivateGame(context, m.GameId),
                Message.DeactivateGame m => GameActivationActions.DeactivateGame(context),
                Message.LoadGameInfos => GameInfoActions.LoadGameInfos(context),
                Message.OnGameInfosLoaded m => GameInfoActions.OnGameInfosLoaded(context, m.GameInfos),
                Message.LoadAllGameSettings m => GameSettingsActions.LoadAllGameSettings(context),
                Message.OnLoadAllGameSettingsCompleted m => GameSettingsActions.OnLoadAllGameSettingsCompleted(
                    context, m.GameSettings, m.FailedToLoadSettingsGameIds),
                Message.OnRunMigrationsCompleted m => GameSettingsActions.OnRunMigrationsCompleted(context),
                Message.OnSaveGameSettingsFailed m => GameSettingsActions.OnSaveGameSettingsFailed(
                    context, m.GameId),
                Message.OnSaveGameSettingsSucceeded m => GameSettingsActions.OnSaveGameSettingsSucceeded(
                    context, m.GameId),
                Message.RunMigrations m => GameSettingsActions.RunMigrations(context),
                Message.SaveGameSettings m => GameSettingsActions.SaveGameSettings(context, m.GameId),
                Message.SetDefaultSettings m => LegacyInteropActions.SetDefaultSettings(
                    context, m.DefaultSettings),
                Message.UpdateSettingsFromLegacy m => LegacyInteropActions.UpdateSettingsFromLegacy(
                    context, m.Settings),
                Message.GoBackFromGame m => NavigationActions.GoBackFromGame(context),
                Message.SelectGame m => NavigationActions.SelectGame(context, m.GameId),
                Message.OnCreateProfileFailed m => ProfileCreationActions.OnCreateProfileFailed(
                    context, m.Profile, m.Exception),
                Message.OnCreateProfileSucceeded m => ProfileCreationActions.OnCreateProfileSucceeded(
                    context, m.Profile, m.ProfileIdToUnbindHotkeyFrom),
                Message.OnDeleteProfileFailed m => ProfileDeleteActions.OnDeleteProfileFailed(
                    context, m.ProfileId, m.Exception),
                Message.OnDeleteProfileSucceeded m => ProfileDeleteActions.OnDeleteProfileSucceeded(
                    context, m.ProfileId),
                Message.OnExportProfileFailed m => ProfileExportActions.OnExportProfileFailed(
                    context, m.GameId, m.Exception),
                Message.OnExportProfileSucceeded m => ProfileExportActions.OnExportProfileSucceeded(
                    context, m.GameId),
                Message.SetCurrentProfileViaHotkey m => ProfileHotkeyActions.SetCurrentProfileViaHotkey(
                    context, m.GameId, m.ProfileId),
                Message.OnLoadProfileForImportFailed m => ProfileImportActions.OnLoadProfileForImportFailed(
                    context, m.GameId, m.Exception),
                Message.OnLoadProfileForImportSucceeded m => ProfileImportActions.OnLoadProfileForImportSucceeded(
                    context, m.GameId, m.ExternalProfile, m.SuggestedName, m.NewId),
                Message.OnSaveImportedProfileFailed m => ProfileImportActions.OnSaveImportedProfileFailed(
                    context, m.GameId, m.Exception),
                Message.OnSaveImportedProfileSucceeded m => ProfileImportActions.OnSaveImportedProfileSucceeded(
                    context, m.Profile, m.HasFeatureMismatch),
                Message.CreateNewProfile m => ProfileListActions.CreateNewProfile(context, m.NewId),
                Message.EditCurrentProfile => ProfileListActions.EditCurrentProfile(context),
                Message.ImportProfile m => ProfileListActions.ImportProfile(context, m.FilePath, m.NewId),
                Message.SetCurrentProfile m => ProfileListActions.SetCurrentProfile(context, m.ProfileId),
                Message.OnLoadAllProfilesCompleted m => ProfileLoadActions.OnLoadAllProfilesCompleted(
                    context, m.GameId, m.Profiles, m.FailedToLoadProfileCount),
                Message.AssignHotkeyInProfileSettingsDialog =>
                    ProfileSettingsDialogActions.AssignHotkeyInProfileSettingsDialog(context),
                Message.CancelInProfileSettingsDialog =>
                    ProfileSettingsDialogActions.CancelInProfileSettingsDialog(context),
                Message.DeleteInProfileSettingsDialog =>
                    ProfileSettingsDialogActions.DeleteInProfileSettingsDialog(context),
                Message.ExportProfileInProfileSettingsDialog m =>
                    ProfileSettingsDialogActions.ExportProfileInProfileSettingsDialog(context, m.FilePath),
                Message.SaveInProfileSettingsDialog => ProfileSettingsDialogActions
                    .SaveInProfileSettingsDialog(context),
                Message.SetHotkeyInProfileSettingsDialog m =>
                    ProfileSettingsDialogActions.SetHotkeyInProfileSettingsDialog(context, m.Hotkey),
                Message.SetNameInProfileSettingsDialog m =>
                    ProfileSettingsDialogActions.SetNameInProfileSettingsDialog(context, m.Name),
                Message.OnUpdateProfileFailed m => ProfileUpdateActions.OnUpdateProfileFailed(
                    context, m.Profile, m.Exception),
                Message.OnUpdateProfileSucceeded m => ProfileUpdateActions.OnUpdateProfileSucceeded(
                    context, m.Profile, m.ProfileIdToUnbindHotkeyFrom),
                Message.CancelInDeleteProfileConfirmationToast m => Actions.Toasts
                    .DeleteProfileConfirmationToastActions.CancelInDeleteProfileConfirmationToast(context,
                        m.ToastId),
                Message.DeleteProfileInDeleteProfileConfirmationToast m => Actions.Toasts
                    .DeleteProfileConfirmationToastActions.DeleteProfileInDeleteProfileConfirmationToast(
                        context, m.ProfileId, m.ToastId),
                Message.DiscardInSettingsChangedFromProfileToast m => Actions.Toasts
                    .SettingsChangedFromProfileToastActions.DiscardInSettingsChangedFromProfileToast(
                        context, m.GameId, m.ToastId),
                Message.SaveToProfileInSettingsChangedFromProfileToast m => Actions.Toasts
                    .SettingsChangedFromProfileToastActions.SaveToProfileInSettingsChangedFromProfileToast(
                        context, m.GameId, m.ToastId),
                Message.DismissToast m => Actions.Toasts.ToastActions.DismissToast(context, m.ToastId),
                Message.OnLastTrackerCapabilityLoaded m => TrackerStatusActions.OnLastTrackerCapabilityLoaded(
                    context, m.TrackerCapability),
                Message.OnTrackerStatusChanged m => TrackerStatusActions.OnTrackerStatusChanged(
                    context, m.TrackerStatus),
                _ => context
            };
    }
}
