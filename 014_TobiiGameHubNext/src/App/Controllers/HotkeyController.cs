/*
 * Keeps live hotkeys in step with app state: each time the bindings, the dialog's hotkey-binding
 * flag, or the active or selected game id changes, it disposes every hotkey it made and creates
 * new ones for the bindings of the active or selected game. A fired hotkey dispatches its
 * binding's trigger message. The list of created hotkeys is shared by the rebuild and by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using AbreVinci.Embryo.App;
using AbreVinci.Embryo.Core;
using AbreVinci.Embryo.ReactiveUI;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Input;

namespace Tobii.GameHub.Next.App.Controllers
{
    public class HotkeyController : IDisposable
    {
        private readonly IMessageDispatcher<Message> _messageDispatcher;
        private readonly IHotkeyFactory _hotkeyFactory;
        private readonly List<IHotkey> _createdHotkeys = new List<IHotkey>();
        private readonly IDisposable _subscription;

        public HotkeyController(IStateSubject<State> stateSubject, IMessageDispatcher<Message> messageDispatcher, IHotkeyFactory hotkeyFactory)
        {
            _messageDispatcher = messageDispatcher;
            _hotkeyFactory = hotkeyFactory;
            // Only a change in this four-value tuple causes a rebuild; other state changes are
            // dropped by DistinctUntilChanged.
            _subscription = stateSubject.States
                .Select(s => (s.HotkeyBindings, s.ProfileSettingsDialogState?.IsBindingHotkey == true, s.ActiveGameId, s.SelectedGameId))
                .DistinctUntilChanged()
                .Subscribe(inputs => UpdateBindings(inputs.Item1, inputs.Item2, inputs.Item3, inputs.Item4));
        }

        private void UpdateBindings(IImmutableList<HotkeyBinding> bindings, bool isBindingHotkey, GameId? activeGameId, GameId? selectedGameId)
        {
            // Old hotkeys are disposed first, so a removed or changed binding cannot keep firing.
            foreach (IHotkey hotkey in _createdHotkeys)
            {
                hotkey.Dispose();
            }

            _createdHotkeys.Clear();
            // Returning after the clear leaves no hotkey live until a later state clears the flag
            // and rebuilds.
            if (isBindingHotkey)
            {
                // We're in the process of binding a hotkey, don't trigger
                return;
            }

            // Example: active game A, selected game B, and bindings for A, B and C give hotkeys
            // for A and B only.
            IEnumerable<HotkeyBinding> activeBindings = bindings.Where(b => b.GameId == activeGameId ||
                                                                            (selectedGameId != null && b.GameId == selectedGameId));
            foreach (var binding in activeBindings)
            {
                IHotkey hotkey = _hotkeyFactory.CreateHotkey(binding.Settings);
                // A null from the factory drops just that binding.
                if (hotkey == null)
                {
                    continue;
                }

                // Each handler closes over its own binding, so it dispatches that binding's
                // message.
                hotkey.HotkeyTriggered += (_, _) => _messageDispatcher.DispatchMessage(binding.TriggerMessage);
                _createdHotkeys.Add(hotkey);
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();
            foreach (IHotkey hotkey in _createdHotkeys)
            {
                hotkey.Dispose();
            }

            _createdHotkeys.Clear();
        }
    }
}
