/*
 * Turns app messages and save-settings commands into statistics records sent to an
 * IStatisticsRecorder. The latest app State is kept from the state stream so each handler can look
 * up game titles, settings and profiles when it runs. Game activations and throttled settings
 * saves record a compact JSON snapshot of chosen settings, and profile actions record the game
 * title, the profile count and a profile index. Dispose ends all subscriptions, after which
 * nothing more is recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AbreVinci.Embryo.App;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;

namespace Tobii.GameHub.Next.App.Statistics;

public class StatisticsMonitor : IDisposable
{
    readonly IStatisticsRecorder _statisticsRecorder;
    readonly IDisposable _stateSubscription;
    readonly IDisposable _messageSubscriptions;

    /// <summary>
    /// Starts as State.Initial and is replaced on each state emission; handlers read whatever state
    /// was last received, not a state tied to the triggering message.
    /// </summary>
    State _state;

    public StatisticsMonitor(
        IMessageSubject<Message> messageSubject,
        IStateSubject<State> stateSubject,
        ICommandSubject<Command> commandSubject,
        IStatisticsRecorder statisticsRecorder,
        IScheduler scheduler,
        TimeSpan settingsThrottleDuration)
    {
        _statisticsRecorder = statisticsRecorder;

        _state = State.Initial;
        // This subscription must exist before the handlers below can find anything beyond the
        // initial state's games and settings.
        _stateSubscription = stateSubject.States.Subscribe(s => _state = s);

        var messages = messageSubject.Messages;
        var commands = commandSubject.Commands;

        var messageSubscriptions = new CompositeDisposable();
        messageSubscriptions.Add(messages
            .OfType<Message.ActivateGame>()
            .Subscribe(m =>
            {
                // Nothing is recorded for an activated game with no stored settings; isActive is
                // passed as true because this game is the one being activated.
                if (_state.GameSettings.TryGetValue(m.GameId, out var settings))
                    LogGameSettings("game.settings.start", settings, true);
            }));
        // Each command is reduced to its Settings, keyed by settings Id, and each key's stream is
        // throttled and deduplicated, so a burst of saves for one game within
        // settingsThrottleDuration yields one record of the last settings. isActive is evaluated
        // when the throttled value emits, using the state at that moment.
        messageSubscriptions.Add(commands
            .OfType<Command.SaveGameSettingsAsync>()
            .SelectByKey(c => c.Settings, s => s.Id, o => o.Throttle(settingsThrottleDuration, scheduler).DistinctUntilChanged())
            .Subscribe(settings => LogGameSettings("game.settings.changed", settings, _state.ActiveGameId == settings.Id)));
        messageSubscriptions.Add(messages
            .OfType<Message.CreateNewProfile>()
            .Subscribe(_ => LogProfileActionForSelectedGame("profile.create.pressed")));
        // A null Hotkey records an unassignment; any other value records an assignment.
        messageSubscriptions.Add(messages
            .OfType<Message.SetHotkeyInProfileSettingsDialog>()
            .Subscribe(m => LogProfileActionForSelectedGame(m.Hotkey == null ? "profile.hotkey.unassigned" : "profile.hotkey.assigned")));
        messageSubscriptions.Add(messages
            .OfType<Message.SaveInProfileSettingsDialog>()
            .Subscribe(_ => LogProfileActionForSelectedGame("profile.saved.pressed")));
        messageSubscriptions.Add(messages
            .OfType<Message.CancelInProfileSettingsDialog>()
            .Subscribe(_ => LogProfileActionForSelectedGame("profile.save.cancel.pressed")));
        messageSubscriptions.Add(messages
            .OfType<Message.SaveToProfileInSettingsChangedFromProfileToast>()
            .Subscribe(_ => LogProfileActionForSelectedGame("profile.toast.saved.pressed")));
        messageSubscriptions.Add(messages
            .OfType<Message.DiscardInSettingsChangedFromProfileToast>()
            .Subscribe(_ => LogProfileActionForSelectedGame("profile.toast.discard.pressed")));
        messageSubscriptions.Add(messages
            .OfType<Message.DeleteProfileInDeleteProfileConfirmationToast>()
            .Subscribe(_ => LogProfileActionForSelectedGame("profile.toast.delete.pressed")));
        messageSubscriptions.Add(messages
            .OfType<Message.CancelInDeleteProfileConfirmationToast>()
            .Subscribe(_ => LogProfileActionForSelectedGame("profile.toast.cancel.pressed")));
        messageSubscriptions.Add(messages
            .OfType<Message.DeleteInProfileSettingsDialog>()
            .Subscribe(_ => LogProfileActionForSelectedGame("profile.delete.pressed")));
        messageSubscriptions.Add(messages
            .OfType<Message.ImportProfile>()
            .Subscribe(_ => LogProfileActionForSelectedGame("profile.import.pressed")));
        messageSubscriptions.Add(messages
            .OfType<Message.ExportProfileInProfileSettingsDialog>()
            .Subscribe(_ => LogProfileActionForSelectedGame("profile.export.pressed")));
        // The profile id comes from the message, so the index reported is that of the newly chosen
        // profile rather than the current one.
        messageSubscriptions.Add(messages
            .OfType<Message.SetCurrentProfile>()
            .Subscribe(m => LogProfileActionForSelectedGame("profile.selected", m.ProfileId)));
        // Unlike the other profile actions, hotkey switches are attributed to the active game, not
        // the selected one.
        messageSubscriptions.Add(messages
            .OfType<Message.SetCurrentProfileViaHotkey>()
            .Subscribe(m => LogProfileActionForActiveGame("profile.hotkey.pressed", m.ProfileId)));
        _messageSubscriptions = messageSubscriptions;
    }

    /// <summary>
    /// Records only when isActive is true and game info exists for settings.Id; otherwise the call
    /// does nothing. The JSON holds isEnabled, title, each feature's isEnabled and any of the
    /// listed paths present in the serialized settings.
    /// </summary>
    void LogGameSettings(string key, GameSettings settings, bool isActive)
    {
        if (isActive && _state.GameInfos.TryGetValue(settings.Id, out var gameInfo))
        {
            var settingsPathsToLog = new List<string>
            {
                "ExtendedView.isGazeEnabled",
                "ExtendedView.gazeResponsiveness",
                "ExtendedView.isHeadEnabled",
                "ExtendedView.isHeadAutoCenterEnabled",
                "ExtendedView.isHeadRollEnabled",
                "ExtendedView.headYawSettings.negativeSensitivity",
                "ExtendedView.headYawSettings.positiveSensitivity",
                "ExtendedView.headYawSettings.negativeCurveStrength",
                "ExtendedView.headYawSettings.positiveCurveStrength",
                "ExtendedView.headPitchSettings.negativeSensitivity",
                "ExtendedView.headPitchSettings.positiveSensitivity",
                "ExtendedView.headPitchSettings.negativeCurveStrength",
                "ExtendedView.headPitchSettings.positiveCurveStrength",
                "ExtendedView.headRollSettings.negativeSensitivity",
                "ExtendedView.headRollSettings.positiveSensitivity",
                "ExtendedView.headRollSettings.negativeCurveStrength",
                "ExtendedView.headRollSettings.positiveCurveStrength",
                "ExtendedView.isHeadPositionEnabled",
                "ExtendedView.headXSettings.negativeSensitivity",
                "ExtendedView.headXSettings.positiveSensitivity",
                "ExtendedView.headXSettings.negativeCurveStrength",
                "ExtendedView.headXSettings.positiveCurveStrength",
                "ExtendedView.headYSettings.negativeSensitivity",
                "ExtendedView.headYSettings.positiveSensitivity",
                "ExtendedView.headYSettings.negativeCurveStrength",
                "ExtendedView.headYSettings.positiveCurveStrength",
                "ExtendedView.headZSettings.negativeSensitivity",
                "ExtendedView.headZSettings.positiveSensitivity",
                "ExtendedView.headZSettings.negativeCurveStrength",
                "ExtendedView.headZSettings.positiveCurveStrength",
                "ExtendedView.isRelativeHeadPositionEnabled",
                "ExtendedView.isRotateAxisSettingsWithHeadEnabled",
                "UnityExtendedView.gazeViewResponsiveness",
                "ThirdPersonCamera.isOrbital",
            };

            // The paths below assume the property names this serializer produces, such as
            // featureSettings and camel-cased setting names; a name mismatch makes SelectToken
            // return null and that value is silently left out.
            var settingsJObject = JObject.FromObject(settings, JsonSerializer.CreateDefault(Serialization.ContractResolver.SerializerSettings));
            // Dotted paths added below become flat property names, so the output has keys like
            // "ExtendedView.isGazeEnabled" rather than nested objects.
            var logJObject = new JObject
            {
                ["isEnabled"] = settings.IsEnabled,
                ["title"] = gameInfo.Title
            };
            foreach (var featureSetting in settings.FeatureSettings)
            {
                // For a feature key whose Value is ExtendedView, the lookup path is
                // featureSettings.ExtendedView.isEnabled and the value is stored under
                // "ExtendedView.isEnabled".
                var settingJPath = $"{featureSetting.Key.Value}.isEnabled";
                var settingJToken = settingsJObject.SelectToken($"featureSettings.{settingJPath}");
                if (settingJToken != null)
                    logJObject.Add(settingJPath, settingJToken);
            }

            // Paths missing for this game, such as a feature it lacks, yield null and are skipped
            // rather than logged as null.
            foreach (var settingsPath in settingsPathsToLog)
            {
                var settingJToken = settingsJObject.SelectToken($"featureSettings.{settingsPath}");
                if (settingJToken != null)
                    logJObject.Add(settingsPath, settingJToken);
            }

            // Formatting.None yields single-line JSON, which is the string passed to the recorder.
            var logData = logJObject.ToString(Formatting.None);
            _statisticsRecorder.Record(key, logData);
        }
    }

    /// <summary>
    /// Returns without recording if no game is selected or the selected game lacks info or
    /// settings. With no explicit profileId the current profile is used; with ProfileIds [A, B, C]
    /// and profile B the record gets count 3 and index 1.
    /// </summary>
    void LogProfileActionForSelectedGame(string key, GameSettingsProfileId? profileId = null)
    {
        if (_state.SelectedGameId == null) return;
        var gameId = _state.SelectedGameId.Value;
        if (!_state.GameInfos.TryGetValue(gameId, out var gameInfo)) return;
        if (!_state.GameSettings.TryGetValue(gameId, out var gameSettings)) return;

        profileId ??= gameSettings.CurrentProfileId;
        // Index is -1 when there is no current profile or when the id is not in ProfileIds, since
        // IndexOf returns -1 for a miss.
        var profileIndex = profileId != null ? gameSettings.ProfileIds.ToList().IndexOf(profileId.Value) : -1;
        _statisticsRecorder.Record(key, gameInfo.Title, gameSettings.ProfileIds.Count, profileIndex);
    }

    /// <summary>
    /// Same lookup and record shape as the selected-game variant, but keyed on ActiveGameId, so it
    /// records nothing when no game is active.
    /// </summary>
    void LogProfileActionForActiveGame(string key, GameSettingsProfileId? profileId = null)
    {
        if (_state.ActiveGameId == null) return;
        var gameId = _state.ActiveGameId.Value;
        if (!_state.GameInfos.TryGetValue(gameId, out var gameInfo)) return;
        if (!_state.GameSettings.TryGetValue(gameId, out var gameSettings)) return;

        profileId ??= gameSettings.CurrentProfileId;
        var profileIndex = profileId != null ? gameSettings.ProfileIds.ToList().IndexOf(profileId.Value) : -1;
        _statisticsRecorder.Record(key, gameInfo.Title, gameSettings.ProfileIds.Count, profileIndex);
    }

    /// <summary>
    /// Message and command handlers are disposed first, then the state subscription, after which
    /// _state keeps its last value.
    /// </summary>
    public void Dispose()
    {
        _messageSubscriptions.Dispose();
        _stateSubscription.Dispose();
    }
}
