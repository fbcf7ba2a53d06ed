/*
 * Routes each command arriving on an observable stream to a matching effect function, which
 * receives the service it needs and the dispatch callback for sending messages back. The
 * constructor pairs dispatch with each injected service in one context object per service, then
 * subscribes to the stream. Handle chooses the effect by the command's runtime type and returns
 * that effect's task. Disposing ends the subscription, so no later commands are handled.
 */
using System;
using System.Collections.Immutable;
using System.Reactive.Concurrency;
using Tobii.GameHub.Next.Core.Effects;
using Tobii.GameHub.Next.Core.ServiceInterfaces;
using static Tobii.GameHub.Next.Core.Effects.GameInfoEffects;
using static Tobii.GameHub.Next.Core.Effects.GameSettingsEffects;
using static Tobii.GameHub.Next.Core.Effects.LastTrackerCapabilityEffects;
using static Tobii.GameHub.Next.Core.Effects.SchedulerEffects;
using static Tobii.GameHub.Next.Core.Message;
using AbreVinci.Embryo.Core;
using System.Threading.Tasks;

namespace Tobii.GameHub.Next.Core {
    public class CommandHandler : IDisposable {
        public CommandHandler (IObservable<Command> commands,
                               Action<Message> dispatch,
                               IGameInfoService gameInfoService,
                               IGameSettingsService gameSettingsService,
                               ILastTrackerCapabilityService lastTrackerCapabilityService,
                               IScheduler scheduler) {
            // Every context shares the same dispatch callback, so results from any service reach
            // the same message sink.
            Context = new EffectContext<Message> (dispatch);
            GameInfoServiceContext = new EffectContext<IGameInfoService, Message> (gameInfoService, dispatch);
            GameSettingsServiceContext = new EffectContext<IGameSettingsService, Message> (gameSettingsService, dispatch);
            LastTrackerCapabilityServiceContext = new EffectContext<ILastTrackerCapabilityService, Message> (lastTrackerCapabilityService, dispatch);
            SchedulerContext = new EffectContext<IScheduler, Message> (scheduler, dispatch);
            // Subscribing comes after all contexts are assigned because an Rx observable may emit
            // during Subscribe itself, and Handle would otherwise see unset contexts.
            _subscription = commands.Subscribe (command => Handle (command));
        }

        protected EffectContext<Message> Context { get; }
        /// <summary>
        /// Each effect gets only the context for the service it uses, such as settings or the
        /// scheduler, rather than every service.
        /// </summary>
        protected EffectContext<IGameInfoService, Message> GameInfoServiceContext { get; }
        protected EffectContext<IGameSettingsService, Message> GameSettingsServiceContext { get; }
        protected EffectContext<ILastTrackerCapabilityService, Message> LastTrackerCapabilityServiceContext { get; }
        protected EffectContext<IScheduler, Message> SchedulerContext { get; }

        /// <summary>
        /// Matching goes top to bottom by runtime type, and the pattern variable exposes each
        /// command's fields as effect arguments. Being virtual and protected lets a subclass
        /// intercept or extend handling while reusing these contexts.
        /// </summary>
        protected virtual Task Handle (Command command) {
            switch (command) {
                case Command.LoadGameInfosAsync loadGameInfos:
                    return LoadGameInfosAsync (GameInfoServiceContext, loadGameInfos.FetchOnline);
                case Command.CreateProfileAsync createProfile:
                    return CreateProfileAsync (GameSettingsServiceContext, createProfile.Profile, createProfile.ProfileIdToUnbindHotkeyFrom);
                case Command.DeleteProfile deleteProfile:
                    // DeleteProfile has no task to return, so it runs at once and a completed task
                    // is returned in its place.
                    return WrapAsAsync(() => DeleteProfile (GameSettingsServiceContext, deleteProfile.GameId, deleteProfile.ProfileId));
                case Command.ExportProfileAsync exportProfile:
                    return ExportProfileAsync (GameSettingsServiceContext, exportProfile.Profile, exportProfile.FilePath);
                // The discard pattern marks commands whose fields are not passed on, so only the
                // type selects the effect.
                case Command.LoadAllGameSettingsAsync _:
                    return LoadAllGameSettingsAsync (GameSettingsServiceContext);
                case Command.LoadProfileForImportAsync importProfile:
                    return LoadProfileForImportAsync (GameSettingsServiceContext, importProfile.GameId, importProfile.FilePath, importProfile.NewId);
                case Command.LoadProfilesAsync loadProfiles:
                    return LoadProfilesAsync (GameSettingsServiceContext, loadProfiles.Id);
                case Command.RunMigrationsAsync _:
                    return RunMigrationsAsync (GameSettingsServiceContext);
                case Command.SaveGameSettingsAsync saveGameSettings:
                    return SaveGameSettingsAsync (GameSettingsServiceContext, saveGameSettings.Settings);
                case Command.SaveImportedProfileAsync menuSaveProfile:
                    return SaveImportedProfileAsync (GameSettingsServiceContext, menuSaveProfile.Profile, menuSaveProfile.HasFeatureMismatch);
                case Command.UpdateProfileAsync updateProfile:
                    return UpdateProfileAsync (GameSettingsServiceContext, updateProfile.Profile, updateProfile.ProfileIdToUnbindHotkeyFrom);
                case Command.LoadLastTrackerCapabilityAsync _:
                    return LoadLastTrackerCapabilityAsync (LastTrackerCapabilityServiceContext);
                case Command.SaveLastTrackerCapabilityAsync saveLastTrackerCapability:
                    return SaveLastTrackerCapabilityAsync (LastTrackerCapabilityServiceContext, saveLastTrackerCapability.TrackerCapability);
                case Command.DelayedDispatch delayedDispatch:
                    // Delivers the wrapped message through dispatch after the given delay, using
                    // the scheduler held in SchedulerContext.
                    return WrapAsAsync(() => SchedulerEffects.DelayedDispatch (SchedulerContext, delayedDispatch.MessageToDispatch, delayedDispatch.Delay));
                // A command type with no case here is ignored, and the caller gets an already
                // completed task.
                default:
                    return Task.CompletedTask;
            }
        }

        /// <summary>
        /// The action runs on the calling thread before the task is returned, so any exception it
        /// throws leaves Handle directly rather than faulting the returned task.
        /// </summary>
        protected static Task WrapAsAsync(Action action) {
            action();
            return Task.CompletedTask;
        }

        /// <summary>
        /// This stops only future commands. Effects already started keep running, because nothing
        /// here cancels them.
        /// </summary>
        public void Dispose () {
            _subscription.Dispose ();
        }
        private readonly IDisposable _subscription;
    }
}
