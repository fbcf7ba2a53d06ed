namespace Tobii.GameHub.Next.ViewModels
{
    using System;
    using System.Collections.Immutable;
    using System.Reactive.Linq;
    using AbreVinci.Embryo.App;
    using AbreVinci.Embryo.Core;
    using Tobii.GameHub.Next.Core;
    using Tobii.GameHub.Next.Core.Model;

    /// <summary>
    /// Responsible for assembling ViewModels from reducer state and reducers
    /// </summary>
    public class ViewModelFactory
    {
        private readonly IObservable<State> _state;
        private readonly Action<Message> _dispatch;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelFactory"/> class.
        /// </summary>
        /// <param name="state">The state observable.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        public ViewModelFactory(IStateSubject<State> state, IMessageDispatcher<Message> dispatcher)
        {
            // Every view model built here observes this one state stream and dispatches through
            // the same dispatcher.
            _state = state.States;
            _dispatch = dispatcher.DispatchMessage;
        }

        /// <summary>
        /// Creates the profile settings dialog.
        /// </summary>
        /// <returns>A profile settings dialog view model.</returns>
        public ProfileSettingsDialogViewModel CreateProfileSettingsDialog()
            => new ProfileSettingsDialogViewModel(
                _state.SelectNotNull(s => s.ProfileSettingsDialogState),
                _dispatch);

        /// <summary>
        /// Creates the profile list.
        /// </summary>
        /// <param name="gameId">The game identifier.</param>
        /// <returns>A profile list view model.</returns>
        public ProfileListViewModel CreateProfileList(GameId gameId)
        {
            // SelectNotNull drops states where the selector gives null; for example, no value is
            // pushed while the game has no current profile.
            var orderedProfileIds = _state.SelectNotNull(s => s.SelectProfileIds(gameId));
            var currentProfileId = _state.SelectNotNull(s => s.SelectCurrentProfile(gameId)?.Id);
            // Each entry observes only its own profile id, and it gets no further values once that
            // profile is gone from the state.
            Func<GameSettingsProfileId, IObservable<GameSettingsProfile>> getProfile =
                id => _state.SelectNotNull(s => s.SelectProfile(id));
            Func<GameSettingsProfileId, ProfileEntryViewModel> createProfileEntry =
                id => new ProfileEntryViewModel(id, getProfile(id));

            return new ProfileListViewModel(
                orderedProfileIds,
                currentProfileId,
                _dispatch,
                createProfileEntry);
        }

        /// <summary>
        /// Creates the toast.
        /// </summary>
        /// <param name="gameId">The game identifier.</param>
        /// <returns>A toast view model.</returns>
        public ToastViewModel CreateToast(GameId gameId)
        {
            // Shows the toast at the top of the game's id stack, or null when the game has no
            // stack or the id is missing from Toasts. Peek requires a stored stack to be
            // non-empty.
            IObservable<Toast> toast = _state.Select(
                    s => s.ToastState.ToastIdsByGameId.TryGetValue(gameId, out var toastIdsStack)
                         && s.ToastState.Toasts.TryGetValue(toastIdsStack.Peek(), out var toast)
                        ? toast
                        : null);

            // Content is chosen by the type of Info; the specific cases must come before the
            // discard, which gives any other toast a dismissable content.
            ToastContentViewModel CreateToastContent(Toast t)
                => t.Info switch
                {
                    ToastInfo.SettingsChangedFromProfile _ =>
                        new SettingsChangedFromProfileToastContentViewModel(t.Id, t.Info, gameId, _dispatch),
                    ToastInfo.DeleteProfileConfirmation(_, var deleteProfileId) =>
                        new DeleteProfileConfirmationToastContentViewModel(t.Id, t.Info, deleteProfileId, _dispatch),
                    _ => new DismissableToastContentViewModel(t.Id, t.Info, _dispatch),
                };

            return new ToastViewModel(toast, CreateToastContent);
        }
    }
}
