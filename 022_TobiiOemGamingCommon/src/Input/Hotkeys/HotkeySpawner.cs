using System;
using System.Collections.Generic;
using SharpDX.DirectInput;
using Tobii.Oem.Gaming.Common.Input.Events;

namespace Tobii.Oem.Gaming.Common.Input.Hotkeys
{
    public interface IHotkeySpawner
    {
        event EventHandler<HotkeySpawnedEventArgs> NewHotkeySpawned;

        void StartCapturing();

        void StopCapturing();
    }

    public class HotkeySpawnedEventArgs : EventArgs
    {
        public HotkeySpawnedEventArgs(HotkeySettings newHotkey)
        {
            NewHotkey = newHotkey;
        }

        public HotkeySettings NewHotkey { get; private set; }
    }

    /// <summary>
    /// Records a hotkey from live input: presses are held as modifiers, and the first release ends
    /// the capture with that input as the activator and whatever is still held as modifiers.
    /// </summary>
    public class HotkeySpawner : DisposableBase, IHotkeySpawner
    {
        private readonly IKeyboard _keyboard;
        private readonly IMouse _mouse;
        private readonly IXInputController _xInputController;
        private readonly IJoystick _joystick;

        private readonly List<Key> _modifierKeys = new List<Key>();
        private readonly List<MouseButton> _modifierMouseButtons = new List<MouseButton>();
        private readonly List<XInputControllerButton> _modifierXInputControllerButtons = new List<XInputControllerButton>();
        private readonly List<DirectInputJoystickButton> _modifierJoystickButtons = new List<DirectInputJoystickButton>();

        private bool _capturing;

        public HotkeySpawner(IKeyboard keyboard, IMouse mouse, IXInputController xInputController, IJoystick joystick)
        {
            _keyboard = keyboard;
            _mouse = mouse;
            _xInputController = xInputController;
            _joystick = joystick;
        }

        /// <summary>
        /// Starts with an empty handler, so Spawn can raise it with no subscriber and no null
        /// check.
        /// </summary>
        public event EventHandler<HotkeySpawnedEventArgs> NewHotkeySpawned = (sender, e) => { };

        /// <summary>
        /// A second call while capturing is ignored, so the handlers are never subscribed twice.
        /// </summary>
        public void StartCapturing()
        {
            if (_capturing)
            {
                return;
            }

            // Clears what the last capture left held, so it cannot carry over into this one as
            // modifiers.
            _modifierKeys.Clear();
            _modifierMouseButtons.Clear();
            _modifierXInputControllerButtons.Clear();
            _modifierJoystickButtons.Clear();
            _capturing = true;

            _keyboard.KeyDown += KeyboardOnKeyDown;
            _keyboard.KeyUp += KeyboardOnKeyUp;
            _mouse.MouseDown += MouseOnMouseDown;
            _mouse.MouseUp += MouseOnMouseUp;
            _xInputController.ButtonDown += XInputControllerOnButtonDown;
            _xInputController.ButtonUp += XInputControllerOnButtonUp;
            _joystick.ButtonDown += JoystickOnButtonDown;
            _joystick.ButtonUp += JoystickOnButtonUp;
        }

        /// <summary>
        /// Inputs still held stay in the lists until the next StartCapturing clears them.
        /// </summary>
        public void StopCapturing()
        {
            if (!_capturing)
            {
                return;
            }

            _capturing = false;

            _keyboard.KeyDown -= KeyboardOnKeyDown;
            _keyboard.KeyUp -= KeyboardOnKeyUp;
            _mouse.MouseDown -= MouseOnMouseDown;
            _mouse.MouseUp -= MouseOnMouseUp;
            _xInputController.ButtonDown -= XInputControllerOnButtonDown;
            _xInputController.ButtonUp -= XInputControllerOnButtonUp;
            _joystick.ButtonDown -= JoystickOnButtonDown;
            _joystick.ButtonUp -= JoystickOnButtonUp;
        }

        /// <summary>
        /// Presses are appended in order, so modifiers come out in press order.
        /// </summary>
        private void KeyboardOnKeyDown(object sender, KeyEventArgs e) => _modifierKeys.Add(e.Key);

        private void MouseOnMouseDown(object sender, MouseButtonEventArgs e) => _modifierMouseButtons.Add(e.Button);

        private void XInputControllerOnButtonDown(object sender, XInputControllerButtonEventArgs e) => _modifierXInputControllerButtons.Add(e.Button);

        private void JoystickOnButtonDown(object sender, JoystickButtonEventArgs e) => _modifierJoystickButtons.Add(e.JoystickButton);

        private void KeyboardOnKeyUp(object sender, KeyEventArgs e)
        {
            // Removing first keeps the released key from being its own modifier. A release of a
            // key pressed before capture started still spawns; there is then nothing to remove.
            _modifierKeys.Remove(e.Key);
            Spawn(new KeyboardHotkeySettings(e.Key));
        }

        private void MouseOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            _modifierMouseButtons.Remove(e.Button);
            Spawn(new MouseHotkeySettings(e.Button));
        }

        private void XInputControllerOnButtonUp(object sender, XInputControllerButtonEventArgs e)
        {
            _modifierXInputControllerButtons.Remove(e.Button);
            Spawn(new XInputControllerHotkeySettings(e.Button));
        }

        private void JoystickOnButtonUp(object sender, JoystickButtonEventArgs e)
        {
            _modifierJoystickButtons.Remove(e.JoystickButton);
            Spawn(new JoystickHotkeySettings(e.JoystickButton));
        }

        /// <summary>
        /// Copies the held inputs, so later presses and releases do not alter settings already
        /// raised. Capture keeps running after a spawn, and every later release raises another
        /// event until StopCapturing.
        /// </summary>
        private void Spawn(HotkeySettings settings)
        {
            settings.ModifierKeys.AddRange(_modifierKeys);
            settings.ModifierMouseButtons.AddRange(_modifierMouseButtons);
            settings.ModifierXInputControllerButtons.AddRange(_modifierXInputControllerButtons);
            settings.ModifierJoystickButtons.AddRange(_modifierJoystickButtons);
            NewHotkeySpawned(this, new HotkeySpawnedEventArgs(settings));
        }

        /// <summary>
        /// Unsubscribes, so the devices no longer hold this spawner or feed it input.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            StopCapturing();
        }
    }
}
