/*
 * Presents one game settings profile, identified by id, and mirrors its Name and Hotkey from the
 * profile observable through one-way bindings. The view can read these values but cannot write
 * them back.
 */
using System;
using System.Collections.Immutable;
using System.Reactive.Linq;
using AbreVinci.Embryo.Core;
using AbreVinci.Embryo.ReactiveUI;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.ViewModels
{
    public sealed class ProfileEntryViewModel : ReactiveViewModel
    {
        private readonly IReactiveOneWayBinding<string> _name;
        private readonly IReactiveOneWayBinding<HotkeySettings> _hotkey;

        public ProfileEntryViewModel(GameSettingsProfileId id, IObservable<GameSettingsProfile> profile) 
        {
            Id = id;
            
            // Name and Hotkey return these bindings' current values, so they reflect the most
            // recently emitted profile.
            _name = CreateOneWayBinding(profile.Select(p => p.Name), "Name");
            _hotkey = CreateOneWayBinding(profile.Select(p => p.Hotkey), "Hotkey");
        }

        public GameSettingsProfileId Id { get; }

        public string Name => _name.Value;

        public HotkeySettings Hotkey => _hotkey.Value;
    }
}
