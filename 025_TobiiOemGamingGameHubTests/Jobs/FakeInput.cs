using System;
using System.Collections.Generic;
using SharpDX.DirectInput;
using Tobii.Oem.Gaming.Common.Input;
using Tobii.Oem.Gaming.Common.Input.Events;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    /// <summary>
    /// Stands in for the keyboard, mouse, XInput controller and joysticks: the test presses keys.
    /// </summary>
    public class FakeInput : IKeyboard, IMouse, IXInputController, IJoystick
    {
        /// <summary>
        /// Empty default handlers let Down and Up raise the events without a null check.
        /// </summary>
        public event EventHandler<KeyEventArgs> KeyDown = (a, b) => { };
        public event EventHandler<KeyEventArgs> KeyUp = (a, b) => { };
        public event EventHandler<MouseButtonEventArgs> MouseDown = (a, b) => { };
        public event EventHandler<MouseButtonEventArgs> MouseUp = (a, b) => { };
        /// <summary>
        /// The controller and joystick events are explicit no-ops, so these devices never raise
        /// anything here.
        /// </summary>
        event EventHandler<XInputControllerButtonEventArgs> IXInputController.ButtonDown { add { } remove { } }
        event EventHandler<XInputControllerButtonEventArgs> IXInputController.ButtonUp { add { } remove { } }
        event EventHandler<JoystickButtonEventArgs> IJoystick.ButtonDown { add { } remove { } }
        event EventHandler<JoystickButtonEventArgs> IJoystick.ButtonUp { add { } remove { } }

        public List<Key> PressedKeys { get; } = new List<Key>();
        public List<MouseButton> PressedButtons { get; } = new List<MouseButton>();
        /// <summary>
        /// Implemented explicitly, because the public PressedButtons property already serves IMouse
        /// with a different element type.
        /// </summary>
        List<XInputControllerButton> IXInputController.PressedButtons { get; } = new List<XInputControllerButton>();
        public List<DirectInputJoystickButton> AllPressedButtonsOnAllJoysticks { get; } = new List<DirectInputJoystickButton>();

        public bool IsPressed(Key key) => PressedKeys.Contains(key);

        public void Press(Key key)
        {
            // A full down then up, so IsPressed is false again afterwards.
            Down(key);
            Up(key);
        }

        public void Down(Key key)
        {
            // The key is added before KeyDown runs, so handlers already see it as pressed.
            PressedKeys.Add(key);
            KeyDown(this, new KeyEventArgs(key));
        }

        public void Up(Key key)
        {
            // Remove drops only one occurrence, so a key pressed down twice stays pressed after a
            // single Up.
            PressedKeys.Remove(key);
            KeyUp(this, new KeyEventArgs(key));
        }
    }
}
