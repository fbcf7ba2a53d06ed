namespace Tobii.GameHub.Next.ViewModels
{
    using System.Reactive.Linq;

    using AbreVinci.Embryo.App;
    using AbreVinci.Embryo.ReactiveUI;

    using Tobii.GameHub.Next.Core;
    using Tobii.GameHub.Next.Core.Model;

    /// <summary>
    /// The main user interface of the application
    /// </summary>
    public class UserInterface : ReactiveUserInterface, IUserInterfaceForLegacy
    {
        private readonly ViewModelFactory _viewModelFactory;
        private readonly IReactiveViewModelHost _viewModelHost;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInterface"/> class.
        /// </summary>
        /// <param name="viewModelFactory">The view model factory.</param>
        /// <param name="viewModelHost">The view model host.</param>
        /// <param name="windowFactory">The Reactive window factory.</param>
        /// <param name="stateSubject">The state subject.</param>
        /// <param name="messageDispatcher">The message dispatcher.</param>
        public UserInterface(
            ViewModelFactory viewModelFactory,
            IReactiveViewModelHost viewModelHost,
            IReactiveWindowFactory windowFactory,
            IStateSubject<State> stateSubject,
            IMessageDispatcher<Message> messageDispatcher)
            : base(viewModelHost, windowFactory)
        {
            _viewModelFactory = viewModelFactory;
            _viewModelHost = viewModelHost;

            // The window is open exactly while the state holds a non-null
            // ProfileSettingsDialogState. The callback only dispatches
            // CancelInProfileSettingsDialog, so the window closes once that message changes the
            // state.
            ProfileSettingsDialog = AddWindow(
                stateSubject.States.Select(s => s.ProfileSettingsDialogState != null),
                "ProfileSettingsDialog",
                viewModelFactory.CreateProfileSettingsDialog,
                () => messageDispatcher.DispatchMessage(new Message.CancelInProfileSettingsDialog()));
        }

        /// <inheritdoc />
        public IReactiveWindowController<ProfileSettingsDialogViewModel> ProfileSettingsDialog { get; }

        /// <inheritdoc />
        public ProfileListViewModel GetProfileList(GameId gameId)
            => _viewModelHost.HostViewModel(() => _viewModelFactory.CreateProfileList(gameId));

        /// <inheritdoc />
        public ToastViewModel GetToast(GameId gameId)
            => _viewModelHost.HostViewModel(() => _viewModelFactory.CreateToast(gameId));
    }
}
