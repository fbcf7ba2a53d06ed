/*
 * Records a new hotkey by watching keyboard, mouse, XInput controller and joystick presses and
 * releases while enabled. Each press is kept in a per-device list. The first press made while all
 * four lists are empty starts a capture, and the first release during a capture ends it. The
 * released input becomes the activator and everything still held becomes the modifiers.
 * StartCapturing subscribes to the devices, and StopCapturing or disposal unsubscribes. Results
 * leave through NewHotkeySpawned, and in-progress previews are sent only when RaisePreviewEvents
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.Extensions;
using Tobii.GameHub.Infrastructure.Input.Events;
using Tobii.GameHub.Next.Core.Model;
using static Tobii.GameHub.Next.Core.Model.HotkeyComponent;
using Tobii.GameHub.Next.Infrastructure.Input;

namespace Tobii.GameHub.Infrastructure.Input.Hotkeys
{
    public class HotkeySpawner : DisposableBase, IHotkeySpawner
    {
        private bool _enabled;
        /// <summary>
        /// True from the first press on an empty set of held inputs until the next release or
        /// StopCapturing; presses are recorded only while it is true.
        /// </summary>
        private bool _capturingOngoing;

        /// <summary>
        /// Inputs held during the current capture, one list per device. A released item is removed
        /// before the result is built, so what remains becomes the modifiers.
        /// </summary>
        private readonly List<KeyboardKey> _modifierKeys = new List<KeyboardKey>();
        private readonly List<MouseButton> _modifierMouseButtons = new List<MouseButton>();
        private readonly List<XInputControllerButton> _modifierXInputControllerButtons = new List<XInputControllerButton>();
        private readonly List<JoystickButton> _modifierJoystickButtons = new List<JoystickButton>();

        private readonly IKeyboard _keyboard;
        private readonly IMouse _mouse;
        private readonly IXInputController _xInputController;
        private readonly IJoystick _joystick;
        
        public HotkeySpawner(IKeyboard keyboard, IMouse mouse, IXInputController xInputController, IJoystick joystick)
        {
            _keyboard = keyboard;
            _mouse = mouse;
            _xInputController = xInputController;
            _joystick = joystick;
        }

        public event EventHandler<HotkeySpawnedEventArgs> NewHotkeySpawned;

        public bool Enabled
        {
            get
            {
                return _enabled;
            }

            private set
            {
                // Returning early on an unchanged value means repeated StartCapturing calls never
                // subscribe the handlers twice.
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;

                if (value)
                {
                    AttachEventHandlers();
                }
                else
                {
                    DetachEventHandlers();
                }
            }
        }

        /// <summary>
        /// When false, the PreviewHotkeySettings made on each press are dropped in
        /// OnNewHotkeySpawned, and only the final result made on release is raised.
        /// </summary>
        public bool RaisePreviewEvents { get; set; }

        /// <summary>
        /// When true, left and right mouse button presses and releases are skipped entirely, so
        /// they can neither start nor end a capture.
        /// </summary>
        public bool IgnoreLeftAndRightMouse { get; set; }

        public void StartCapturing()
        {
            Enabled = true;

            // Drops held inputs left over from an earlier session, so the next press counts as the
            // start of a new capture; _capturingOngoing is reset only in StopCapturing.
            _modifierKeys.Clear();
            _modifierMouseButtons.Clear();
            _modifierXInputControllerButtons.Clear();
            _modifierJoystickButtons.Clear();
        }

        public void StopCapturing()
        {
            // Clearing the flag before unsubscribing lets a later StartCapturing begin from an
            // idle state.
            _capturingOngoing = false;
            Enabled = false;
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            // Unsubscribes whether or not capturing was started; _enabled itself is left
            // unchanged.
            DetachEventHandlers();
        }

        private void KeyboardKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // Only a press on an empty set of held inputs opens a capture. Example: after a
            // capture finishes with Ctrl still held, pressing B is not recorded, because the lists
            // are not empty and the flag is already false.
            if (ModifiersIsEmpty)
            {
                _capturingOngoing = true;
            }

            if (_capturingOngoing)
            {
                _modifierKeys.Add(keyEventArgs.Key);

                // A preview carries the held inputs as modifiers; it gets no activator from this
                // spawner until a release.
                OnNewHotkeySpawned(new PreviewHotkeySettings());
            }
        }

        private void MouseMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Uses the same ignore rule as MouseOnMouseUp, so an ignored button never enters the
            // lists.
            if (mouseButtonEventArgs.Button == MouseButton.Left || mouseButtonEventArgs.Button == MouseButton.Right)
            {
                if (IgnoreLeftAndRightMouse)
                {
                    return;
                }
            }

            if (ModifiersIsEmpty)
            {
                _capturingOngoing = true;
            }

            if (_capturingOngoing)
            {
                _modifierMouseButtons.Add(mouseButtonEventArgs.Button);

                OnNewHotkeySpawned(new PreviewHotkeySettings());
            }
        }

        private void XInputControllerButtonDown(object sender, XInputControllerButtonEventArgs xInputControllerButtonEventArgs)
        {
            if (ModifiersIsEmpty)
            {
                _capturingOngoing = true;
            }

            if (_capturingOngoing)
            {
                _modifierXInputControllerButtons.Add(xInputControllerButtonEventArgs.Button);

                OnNewHotkeySpawned(new PreviewHotkeySettings());
            }
        }

        private void JoystickButtonDown(object sender, JoystickButtonEventArgs joystickButtonEventArgs)
        {
            if (ModifiersIsEmpty)
            {
                _capturingOngoing = true;
            }

            if (_capturingOngoing)
            {
                _modifierJoystickButtons.Add(joystickButtonEventArgs.JoystickButton);

                OnNewHotkeySpawned(new PreviewHotkeySettings());
            }
        }

        private void KeyboardOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            // Removing first keeps the released key out of its own modifiers; Remove drops one
            // occurrence, or does nothing if the key was never recorded. Example: press Ctrl then
            // A, then release A. A is removed, leaving [Ctrl], and the result has activator A and
            // modifier Ctrl. Releasing Ctrl afterwards only empties the list.
            _modifierKeys.Remove(keyEventArgs.Key);

            if (!_capturingOngoing)
            {
                return;
            }

            // Clearing the flag makes this the only result of the capture; later releases just
            // shrink the lists.
            _capturingOngoing = false;
            OnNewHotkeySpawned(HotkeySettings.CreateWithKeyboardActivator(keyEventArgs.Key));
        }

        private void MouseOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Matches the press-side filter, so an ignored button cannot end a capture or become
            // the activator.
            if ((mouseButtonEventArgs.Button == MouseButton.Left || mouseButtonEventArgs.Button == MouseButton.Right) && IgnoreLeftAndRightMouse)
            {
                return;
            }

            _modifierMouseButtons.Remove(mouseButtonEventArgs.Button);

            if (!_capturingOngoing)
            {
                return;
            }

            _capturingOngoing = false;
            OnNewHotkeySpawned(HotkeySettings.CreateWithMouseActivator(mouseButtonEventArgs.Button));
        }

        private void XInputControllerOnButtonUp(object sender, XInputControllerButtonEventArgs xInputControllerButtonEventArgs)
        {
            // Same release flow as the keyboard: remove the button, then end the capture with it
            // as activator if one is running.
            _modifierXInputControllerButtons.Remove(xInputControllerButtonEventArgs.Button);

            if (!_capturingOngoing)
            {
                return;
            }

            _capturingOngoing = false;
            OnNewHotkeySpawned(HotkeySettings.CreateWithXInputControllerActivator(xInputControllerButtonEventArgs.Button));
        }

        private void JoystickOnButtonUp(object sender, JoystickButtonEventArgs joystickButtonEventArgs)
        {
            // Same release flow again, matching on the JoystickButton value carried by the event.
            _modifierJoystickButtons.Remove(joystickButtonEventArgs.JoystickButton);

            if (!_capturingOngoing)
            {
                return;
            }

            _capturingOngoing = false;
            OnNewHotkeySpawned(HotkeySettings.CreateWithJoystickActivator(joystickButtonEventArgs.JoystickButton));
        }

        /// <summary>
        /// True when nothing is held on any of the four devices; this is the only condition that
        /// lets a press start a capture.
        /// </summary>
        private bool ModifiersIsEmpty =>
            _modifierKeys.IsEmpty() &&
            _modifierMouseButtons.IsEmpty() &&
            _modifierXInputControllerButtons.IsEmpty() &&
            _modifierJoystickButtons.IsEmpty();
 
        private void OnNewHotkeySpawned(HotkeySettings hotkeySettings)
        {
            // Previews are filtered here instead of at each press, so the modifier lists are still
            // updated when previews are off.
            if (!RaisePreviewEvents && hotkeySettings is PreviewHotkeySettings)
            {
                return;
            }

            // Flattens the held inputs in the order keyboard, mouse, XInput, joystick, wrapping
            // each in its HotkeyComponent case. ToImmutableArray copies them, so later changes to
            // the lists do not reach the emitted settings.
            var modifiers = _modifierKeys.Select(k => (HotkeyComponent) new Keyboard(k)).Concat(
                _modifierMouseButtons.Select(m => (HotkeyComponent) new Mouse(m)).Concat(
                    _modifierXInputControllerButtons.Select(x => (HotkeyComponent) new HotkeyComponent.XInputController(x))).Concat(
                    _modifierJoystickButtons.Select(x => (HotkeyComponent) new Joystick(x)))).ToImmutableArray();

            // The with expression makes a copy with only Modifiers replaced, keeping the activator
            // chosen by the caller.
            hotkeySettings = hotkeySettings with { Modifiers = modifiers };

            var eventData = new HotkeySpawnedEventArgs(hotkeySettings);

            NewHotkeySpawned?.Invoke(this, eventData);
        }

        /// <summary>
        /// Subscribes the release and press handlers on all four devices; it is called only from
        /// the Enabled setter when the value turns true.
        /// </summary>
        private void AttachEventHandlers()
        {
            _keyboard.KeyUp += KeyboardOnKeyUp;

            _mouse.MouseUp += MouseOnMouseUp;

            _xInputController.ButtonUp += XInputControllerOnButtonUp;

            _joystick.ButtonUp += JoystickOnButtonUp;

            _keyboard.KeyDown += KeyboardKeyDown;

            _mouse.MouseDown += MouseMouseDown;

            _xInputController.ButtonDown += XInputControllerButtonDown;

            _joystick.ButtonDown += JoystickButtonDown;
        }

        /// <summary>
        /// Mirrors AttachEventHandlers; it runs from the Enabled setter and again from disposal.
        /// </summary>
        private void DetachEventHandlers()
        {
            _keyboard.KeyUp -= KeyboardOnKeyUp;

            _mouse.MouseUp -= MouseOnMouseUp;

            _xInputController.ButtonUp -= XInputControllerOnButtonUp;

            _joystick.ButtonUp -= JoystickOnButtonUp;

            _keyboard.KeyDown -= KeyboardKeyDown;

            _mouse.MouseDown -= MouseMouseDown;

            _xInputController.ButtonDown -= XInputControllerButtonDown;

            _joystick.ButtonDown -= JoystickButtonDown;
        }
    }
}
