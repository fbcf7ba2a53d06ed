/*
 * Defines the set of messages as nested sealed records under one abstract base, each carrying only
 * immutable data and no behaviour. Every nested record passes its own integer constant to the
 * single private base constructor, which stores it in a read-only field exposed through _Tag. A
 * consumer can branch on that integer or on the record type. Records get value equality, so two
 * messages of the same case with equal fields compare equal, and a `with` copy keeps the tag.
 */
using System;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace Tobii.GameHub.Next.Core {
#pragma warning disable 8632
    /// <summary>
    /// Abstract, so a Message is always one of the nested cases; each case is sealed, so no further
    /// subtype can be derived from it.
    /// </summary>
    public abstract record Message {
        /// <summary>
        /// Positional record: the GameId becomes an init-only property and takes part in Equals and
        /// GetHashCode.
        /// </summary>
        public sealed record ActivateGame(Tobii.GameHub.Next.Core.Model.GameId GameId) : Message(_ActivateGameTag);

        /// <summary>
        /// Cases with no parameters hold nothing but their tag, so any two instances of the same
        /// case compare equal.
        /// </summary>
        public sealed record DeactivateGame() : Message(_DeactivateGameTag);

        public sealed record LoadGameInfos() : Message(_LoadGameInfosTag);

        /// <summary>
        /// Record equality compares the list through its own Equals, so two messages with lists of
        /// the same items are equal only if that list type says so.
        /// </summary>
        public sealed record OnGameInfosLoaded(System.Collections.Immutable.IImmutableList<Tobii.GameHub.Next.Core.Model.GameInfo> GameInfos) : Message(_OnGameInfosLoadedTag);

        public sealed record LoadAllGameSettings() : Message(_LoadAllGameSettingsTag);

        /// <summary>
        /// A partial load is reported in one message: settings that loaded go in the first list,
        /// ids of games whose settings failed go in the second. Either list may be empty.
        /// </summary>
        public sealed record OnLoadAllGameSettingsCompleted(System.Collections.Immutable.IImmutableList<Tobii.GameHub.Next.Core.Model.GameSettings> GameSettings,
                                                            System.Collections.Immutable.IImmutableList<Tobii.GameHub.Next.Core.Model.GameId> FailedToLoadSettingsGameIds) : Message(_OnLoadAllGameSettingsCompletedTag);

        public sealed record OnRunMigrationsCompleted() : Message(_OnRunMigrationsCompletedTag);

        public sealed record OnSaveGameSettingsFailed(Tobii.GameHub.Next.Core.Model.GameId GameId) : Message(_OnSaveGameSettingsFailedTag);

        public sealed record OnSaveGameSettingsSucceeded(Tobii.GameHub.Next.Core.Model.GameId GameId) : Message(_OnSaveGameSettingsSucceededTag);

        public sealed record RunMigrations() : Message(_RunMigrationsTag);

        public sealed record SaveGameSettings(Tobii.GameHub.Next.Core.Model.GameId GameId) : Message(_SaveGameSettingsTag);

        public sealed record SetDefaultSettings(System.Collections.Immutable.IImmutableList<Tobii.GameHub.Next.Core.Model.GameSettings> DefaultSettings) : Message(_SetDefaultSettingsTag);

        public sealed record UpdateSettingsFromLegacy(Tobii.GameHub.Next.Core.Model.GameSettings Settings) : Message(_UpdateSettingsFromLegacyTag);

        public sealed record GoBackFromGame() : Message(_GoBackFromGameTag);

        public sealed record SelectGame(Tobii.GameHub.Next.Core.Model.GameId GameId) : Message(_SelectGameTag);

        /// <summary>
        /// Failure cases carry the Exception itself, and record equality compares it with
        /// Exception's Equals, which by default means the same instance.
        /// </summary>
        public sealed record OnCreateProfileFailed(Tobii.GameHub.Next.Core.Model.GameSettingsProfile Profile,
                                                   System.Exception Exception) : Message(_OnCreateProfileFailedTag);

        /// <summary>
        /// GameSettingsProfileId is a value type, since Nullable requires one, so this field may
        /// hold no value (HasValue false) as well as an id.
        /// </summary>
        public sealed record OnCreateProfileSucceeded(Tobii.GameHub.Next.Core.Model.GameSettingsProfile Profile,
                                                      System.Nullable<Tobii.GameHub.Next.Core.Model.GameSettingsProfileId> ProfileIdToUnbindHotkeyFrom) : Message(_OnCreateProfileSucceededTag);

        public sealed record OnDeleteProfileFailed(Tobii.GameHub.Next.Core.Model.GameSettingsProfileId ProfileId,
                                                   System.Exception Exception) : Message(_OnDeleteProfileFailedTag);

        public sealed record OnDeleteProfileSucceeded(Tobii.GameHub.Next.Core.Model.GameSettingsProfileId ProfileId) : Message(_OnDeleteProfileSucceededTag);

        public sealed record OnExportProfileFailed(Tobii.GameHub.Next.Core.Model.GameId GameId,
                                                   System.Exception Exception) : Message(_OnExportProfileFailedTag);

        public sealed record OnExportProfileSucceeded(Tobii.GameHub.Next.Core.Model.GameId GameId) : Message(_OnExportProfileSucceededTag);

        /// <summary>
        /// Holds both the game and the profile id, unlike SetCurrentProfile, which holds the
        /// profile id alone.
        /// </summary>
        public sealed record SetCurrentProfileViaHotkey(Tobii.GameHub.Next.Core.Model.GameId GameId,
                                                        Tobii.GameHub.Next.Core.Model.GameSettingsProfileId ProfileId) : Message(_SetCurrentProfileViaHotkeyTag);

        public sealed record OnLoadProfileForImportFailed(Tobii.GameHub.Next.Core.Model.GameId GameId,
                                                          System.Exception Exception) : Message(_OnLoadProfileForImportFailedTag);

        /// <summary>
        /// The success result of loading a profile for import bundles the loaded external profile,
        /// a suggested name and the id passed in with ImportProfile, so the next step has
        /// everything it needs in one message.
        /// </summary>
        public sealed record OnLoadProfileForImportSucceeded(Tobii.GameHub.Next.Core.Model.GameId GameId,
                                                             Tobii.GameHub.Next.Core.Model.ExternalGameSettingsProfile ExternalProfile,
                                                             string SuggestedName,
                                                             Tobii.GameHub.Next.Core.Model.GameSettingsProfileId NewId) : Message(_OnLoadProfileForImportSucceededTag);

        public sealed record OnSaveImportedProfileFailed(Tobii.GameHub.Next.Core.Model.GameId GameId,
                                                         System.Exception Exception) : Message(_OnSaveImportedProfileFailedTag);

        public sealed record OnSaveImportedProfileSucceeded(Tobii.GameHub.Next.Core.Model.GameSettingsProfile Profile,
                                                            bool HasFeatureMismatch) : Message(_OnSaveImportedProfileSucceededTag);

        /// <summary>
        /// The new profile's id is chosen by whoever creates the message and travels inside it, as
        /// it does for ImportProfile.
        /// </summary>
        public sealed record CreateNewProfile(Tobii.GameHub.Next.Core.Model.GameSettingsProfileId NewId) : Message(_CreateNewProfileTag);

        public sealed record EditCurrentProfile() : Message(_EditCurrentProfileTag);

        /// <summary>
        /// FilePath is a plain string with no check here; any value, empty included, is accepted.
        /// </summary>
        public sealed record ImportProfile(string FilePath,
                                           Tobii.GameHub.Next.Core.Model.GameSettingsProfileId NewId) : Message(_ImportProfileTag);

        public sealed record SetCurrentProfile(Tobii.GameHub.Next.Core.Model.GameSettingsProfileId ProfileId) : Message(_SetCurrentProfileTag);

        /// <summary>
        /// Unlike the game-settings result, load failures for profiles are reported only as a
        /// count, not as ids.
        /// </summary>
        public sealed record OnLoadAllProfilesCompleted(Tobii.GameHub.Next.Core.Model.GameId GameId,
                                                        System.Collections.Immutable.IImmutableList<Tobii.GameHub.Next.Core.Model.GameSettingsProfile> Profiles,
                                                        int FailedToLoadProfileCount) : Message(_OnLoadAllProfilesCompletedTag);

        public sealed record AssignHotkeyInProfileSettingsDialog() : Message(_AssignHotkeyInProfileSettingsDialogTag);

        public sealed record CancelInProfileSettingsDialog() : Message(_CancelInProfileSettingsDialogTag);

        public sealed record DeleteInProfileSettingsDialog() : Message(_DeleteInProfileSettingsDialogTag);

        public sealed record ExportProfileInProfileSettingsDialog(string FilePath) : Message(_ExportProfileInProfileSettingsDialogTag);

        public sealed record SaveInProfileSettingsDialog() : Message(_SaveInProfileSettingsDialogTag);

        public sealed record SetHotkeyInProfileSettingsDialog(Tobii.GameHub.Next.Core.Model.HotkeySettings Hotkey) : Message(_SetHotkeyInProfileSettingsDialogTag);

        public sealed record SetNameInProfileSettingsDialog(string Name) : Message(_SetNameInProfileSettingsDialogTag);

        public sealed record OnUpdateProfileFailed(Tobii.GameHub.Next.Core.Model.GameSettingsProfile Profile,
                                                   System.Exception Exception) : Message(_OnUpdateProfileFailedTag);

        public sealed record OnUpdateProfileSucceeded(Tobii.GameHub.Next.Core.Model.GameSettingsProfile Profile,
                                                      System.Nullable<Tobii.GameHub.Next.Core.Model.GameSettingsProfileId> ProfileIdToUnbindHotkeyFrom) : Message(_OnUpdateProfileSucceededTag);

        /// <summary>
        /// Toast cases carry the ToastId so that the message names the toast it came from.
        /// </summary>
        public sealed record CancelInDeleteProfileConfirmationToast(Tobii.GameHub.Next.Core.Model.ToastId ToastId) : Message(_CancelInDeleteProfileConfirmationToastTag);

        /// <summary>
        /// Carries both the profile to delete and the toast that asked for confirmation, so both
        /// can be acted on from one message.
        /// </summary>
        public sealed record DeleteProfileInDeleteProfileConfirmationToast(Tobii.GameHub.Next.Core.Model.GameSettingsProfileId ProfileId,
                                                                           Tobii.GameHub.Next.Core.Model.ToastId ToastId) : Message(_DeleteProfileInDeleteProfileConfirmationToastTag);

        public sealed record DiscardInSettingsChangedFromProfileToast(Tobii.GameHub.Next.Core.Model.GameId GameId,
                                                                      Tobii.GameHub.Next.Core.Model.ToastId ToastId) : Message(_DiscardInSettingsChangedFromProfileToastTag);

        public sealed record SaveToProfileInSettingsChangedFromProfileToast(Tobii.GameHub.Next.Core.Model.GameId GameId,
                                                                            Tobii.GameHub.Next.Core.Model.ToastId ToastId) : Message(_SaveToProfileInSettingsChangedFromProfileToastTag);

        public sealed record DismissToast(Tobii.GameHub.Next.Core.Model.ToastId ToastId) : Message(_DismissToastTag);

        public sealed record OnLastTrackerCapabilityLoaded(Tobii.GameHub.Next.Core.Model.TrackerCapability TrackerCapability) : Message(_OnLastTrackerCapabilityLoadedTag);

        public sealed record OnTrackerStatusChanged(Tobii.GameHub.Next.Core.Model.TrackerStatus TrackerStatus) : Message(_OnTrackerStatusChangedTag);

        /// <summary>
        /// Tag constants run from 1 to 47 with no gaps, one per nested record, and each is used by
        /// exactly one case; no case uses 0, the default int. Adding a case needs a new unused
        /// constant here and in its base call.
        /// </summary>
        public const int _ActivateGameTag = 1;

        public const int _DeactivateGameTag = 2;

        public const int _LoadGameInfosTag = 3;

        public const int _OnGameInfosLoadedTag = 4;

        public const int _LoadAllGameSettingsTag = 5;

        public const int _OnLoadAllGameSettingsCompletedTag = 6;

        public const int _OnRunMigrationsCompletedTag = 7;

        public const int _OnSaveGameSettingsFailedTag = 8;

        public const int _OnSaveGameSettingsSucceededTag = 9;

        public const int _RunMigrationsTag = 10;

        public const int _SaveGameSettingsTag = 11;

        public const int _SetDefaultSettingsTag = 12;

        public const int _UpdateSettingsFromLegacyTag = 13;

        public const int _GoBackFromGameTag = 14;

        public const int _SelectGameTag = 15;

        public const int _OnCreateProfileFailedTag = 16;

        public const int _OnCreateProfileSucceededTag = 17;

        public const int _OnDeleteProfileFailedTag = 18;

        public const int _OnDeleteProfileSucceededTag = 19;

        public const int _OnExportProfileFailedTag = 20;

        public const int _OnExportProfileSucceededTag = 21;

        public const int _SetCurrentProfileViaHotkeyTag = 22;

        public const int _OnLoadProfileForImportFailedTag = 23;

        public const int _OnLoadProfileForImportSucceededTag = 24;

        public const int _OnSaveImportedProfileFailedTag = 25;

        public const int _OnSaveImportedProfileSucceededTag = 26;

        public const int _CreateNewProfileTag = 27;

        public const int _EditCurrentProfileTag = 28;

        public const int _ImportProfileTag = 29;

        public const int _SetCurrentProfileTag = 30;

        public const int _OnLoadAllProfilesCompletedTag = 31;

        public const int _AssignHotkeyInProfileSettingsDialogTag = 32;

        public const int _CancelInProfileSettingsDialogTag = 33;

        public const int _DeleteInProfileSettingsDialogTag = 34;

        public const int _ExportProfileInProfileSettingsDialogTag = 35;

        public const int _SaveInProfileSettingsDialogTag = 36;

        public const int _SetHotkeyInProfileSettingsDialogTag = 37;

        public const int _SetNameInProfileSettingsDialogTag = 38;

        public const int _OnUpdateProfileFailedTag = 39;

        public const int _OnUpdateProfileSucceededTag = 40;

        public const int _CancelInDeleteProfileConfirmationToastTag = 41;

        public const int _DeleteProfileInDeleteProfileConfirmationToastTag = 42;

        public const int _DiscardInSettingsChangedFromProfileToastTag = 43;

        public const int _SaveToProfileInSettingsChangedFromProfileToastTag = 44;

        public const int _DismissToastTag = 45;

        public const int _OnLastTrackerCapabilityLoadedTag = 46;

        /// <summary>
        /// Highest tag in use; the next new case would take 48.
        /// </summary>
        public const int _OnTrackerStatusChangedTag = 47;

        /// <summary>
        /// Set once in the constructor and never changed. As an instance field it is part of record
        /// equality, and a `with` expression copies it, so `new SelectGame(a) with { GameId = b }`
        /// still has tag 15.
        /// </summary>
        private readonly int tag;

        /// <summary>
        /// Private, so code outside Message cannot call it; the nested records can because they are
        /// nested, and each passes its own tag constant.
        /// </summary>
        private Message(int _tag) {
            tag = _tag;
        }

        /// <summary>
        /// Gives the case as an integer, so `new Message.SelectGame(id)._Tag` is 15 and a handler
        /// can switch on the constants instead of testing types.
        /// </summary>
        public int _Tag => tag;
    }
#pragma warning restore 8632
}
