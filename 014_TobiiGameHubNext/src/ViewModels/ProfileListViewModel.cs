/*
 * Builds the profile picker from observables: a list of entry view models made from profile ids
 * and sorted by name, the current profile as an entry view model, and a two-way current-id
 * property. Reads come only from the observables passed in, while user edits and commands only
 * dispatch messages, so every change returns through those same observables.
 */
using System;
using System.Collections.Immutable;
using System.Windows.Input;
using AbreVinci.Embryo.Core;
using AbreVinci.Embryo.ReactiveUI;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.ViewModels;

namespace Tobii.GameHub.Next.ViewModels
{
    public sealed class ProfileListViewModel : ReactiveViewModel
    {
        private readonly IReactiveTwoWayBinding<GameSettingsProfileId> _currentProfileId;
        private readonly IReactiveOneWayBinding<ProfileEntryViewModel> _currentProfile;

        public ProfileListViewModel(
            IObservable<IImmutableList<GameSettingsProfileId>> profileIds,
            IObservable<GameSettingsProfileId> currentProfileId,
            Action<Message> dispatch,
            Func<GameSettingsProfileId, ProfileEntryViewModel> createProfileEntry)
        {
            // The predicate ties an entry view model to an id by comparing its Id, and
            // createProfileEntry builds an entry when one is needed.
            _currentProfile = CreateOneWayAsViewModelBinding(
                model: currentProfileId, 
                create: createProfileEntry,
                predicate: (vm, id) => vm.Id == id,
                "CurrentProfile");
            
            // Entries are sorted by display name with case ignored under the current culture, so
            // "alpha" comes before "Beta".
            Profiles = BindListAsViewModels(
                    profileIds,
                    createProfileEntry, 
                    (vm, id) => vm.Id == id)
                .Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));

            // Setting CurrentProfileId only dispatches SetCurrentProfile, and the value read back
            // still comes from currentProfileId.
            _currentProfileId = CreateTwoWayBinding(
                currentProfileId,
                v => dispatch(new Message.SetCurrentProfile(v)),
                "CurrentProfileId");
            
            // A new Guid is made on each execution, so every created or imported profile carries
            // its own id inside the message.
            CreateNewProfile = BindCommand(() =>
                dispatch(new Message.CreateNewProfile(new GameSettingsProfileId(Guid.NewGuid()))));

            EditCurrentProfile = BindCommand(() =>
                dispatch(new Message.EditCurrentProfile()));

            // The command parameter is the path of the file to import.
            ImportProfile = BindCommand<string>(path =>
                dispatch(new Message.ImportProfile(path, new GameSettingsProfileId(Guid.NewGuid()))));
        }

        public ProfileEntryViewModel CurrentProfile => _currentProfile.Value;

        public IReactiveCollectionView<ProfileEntryViewModel> Profiles { get; }

        public GameSettingsProfileId CurrentProfileId
        {
            get => _currentProfileId.Value;
            set => _currentProfileId.Value = value;
        }

        public ICommand CreateNewProfile { get; }
        
        public ICommand EditCurrentProfile { get; }
        
        public ICommand ImportProfile { get; }
    }
}
