/*
 * Backs the profile settings dialog from a stream of dialog state. Name and Hotkey are two-way
 * bindings whose setters dispatch messages, and AllOtherProfiles is read-only. Every command
 * except Cancel is enabled by a Can flag from that same state. Nothing is edited locally: each
 * user action becomes a dispatched message, and the resulting state arrives back through
 * dialogState.
 */
using System;
using System.Collections.Immutable;
using System.Reactive.Linq;
using System.Windows.Input;
using AbreVinci.Embryo.Core;
using AbreVinci.Embryo.ReactiveUI;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.ViewModels;

namespace Tobii.GameHub.Next.ViewModels
{
    public sealed class ProfileSettingsDialogViewModel : ReactiveViewModel
    {
        private readonly IReactiveOneWayBinding<IImmutableList<GameSettingsProfile>> _allOtherProfiles;
        private readonly IReactiveTwoWayBinding<string> _name;
        private readonly IReactiveTwoWayBinding<HotkeySettings> _hotkey;

        public ProfileSettingsDialogViewModel(
            IObservable<ProfileSettingsDialogState> dialogState,
            Action<Message> dispatch)
        {
            _name = CreateTwoWayBinding(
                dialogState.Select(d => d.Name), 
                v => dispatch(new Message.SetNameInProfileSettingsDialog(v)),
                "Name");

            _hotkey = CreateTwoWayBinding(
                dialogState.Select(d => d.Hotkey), 
                h => dispatch(new Message.SetHotkeyInProfileSettingsDialog(h)),
                "Hotkey");

            _allOtherProfiles = CreateOneWayBinding(
                dialogState.Select(d => d.AllOtherGameProfiles),
                "AllOtherProfiles");

            // Export takes the target file name as its parameter and is enabled only while the
            // state's CanExport is true.
            Export = BindCommand<string>(
                fileName => dispatch(new Message.ExportProfileInProfileSettingsDialog(fileName)),
                dialogState.Select(d => d.CanExport));
                
            // The message is dispatched before HotkeyAssignmentRequested fires, so subscribers run
            // after dispatch returns. Without any subscriber, the null-conditional call skips the
            // event.
            AssignHotkey = BindCommand(() =>
                {
                    dispatch(new Message.AssignHotkeyInProfileSettingsDialog());
                    HotkeyAssignmentRequested?.Invoke();
                }, 
                dialogState.Select(d => d.CanAssignHotkey));
            
            Save = BindCommand(() =>
                    dispatch(new Message.SaveInProfileSettingsDialog()),
                dialogState.Select(d => d.CanSave));

            // Unlike the other commands here, Cancel is bound without a can-execute observable.
            Cancel = BindCommand(() =>
                dispatch(new Message.CancelInProfileSettingsDialog()));

            Delete = BindCommand(() =>
                    dispatch(new Message.DeleteInProfileSettingsDialog()),
                dialogState.Select(d => d.CanDelete));
        }

        public string Name
        {
            get => _name.Value;
            
            set => _name.Value = value;
        }

        public HotkeySettings Hotkey
        {
            get => _hotkey.Value;
            
            set => _hotkey.Value = value;
        }

        public IImmutableList<GameSettingsProfile> AllOtherProfiles => _allOtherProfiles.Value;

        public ICommand Export { get; }

        public ICommand AssignHotkey { get; }
        
        public ICommand Save { get; }
        
        public ICommand Cancel { get; }

        public ICommand Delete { get; }

        /// <summary>
        /// Evaluates the Export command's can-execute, passing the current Name as its parameter.
        /// </summary>
        public bool CanExport => Export.CanExecute(Name);

        /// <summary>
        /// Carries no arguments, so subscribers learn only that assignment was requested.
        /// </summary>
        public event Action HotkeyAssignmentRequested;
    }
}
