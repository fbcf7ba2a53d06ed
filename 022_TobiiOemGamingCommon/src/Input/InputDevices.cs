using System;
using System.Collections.Generic;
using SharpDX.DirectInput;
using Tobii.Oem.Gaming.Common.Input.Events;

namespace Tobii.Oem.Gaming.Common.Input
{
    public interface IDisposableWrapper : IDisposable
    {
    }

    public interface IKeyboard
    {
        event EventHandler<KeyEventArgs> KeyDown;
        event EventHandler<KeyEventArgs> KeyUp;

        /// <summary>
        /// The modifier validator tests membership in this list on every trigger.
        /// </summary>
        List<Key> PressedKeys { get; }

        bool IsPressed(Key key);
    }

    public interface IMouse
    {
        event EventHandler<MouseButtonEventArgs> MouseDown;
        event EventHandler<MouseButtonEventArgs> MouseUp;

        List<MouseButton> PressedButtons { get; }
    }

    public interface IXInputController
    {
        event EventHandler<XInputControllerButtonEventArgs> ButtonDown;
        event EventHandler<XInputControllerButtonEventArgs> ButtonUp;

        List<XInputControllerButton> PressedButtons { get; }
    }

    public interface IJoystick
    {
        event EventHandler<JoystickButtonEventArgs> ButtonDown;
        event EventHandler<JoystickButtonEventArgs> ButtonUp;

        List<DirectInputJoystickButton> AllPressedButtonsOnAllJoysticks { get; }
    }

    public enum MouseButton
    {
        /// <summary>
        /// None is the enum default, e.g. for an ActivatorButton not yet filled from JSON.
        /// </summary>
        None,
        Left,
        Right,
        Middle,
        XButton1,
        XButton2
    }

    public enum XInputControllerButton
    {
        None,
        A,
        B,
        X,
        Y,
        LeftBumper,
        RightBumper,
        Back,
        Start,
        LeftStickButton,
        RightStickButton,
        LeftTrigger,
        RightTrigger,
        DPadUp,
        DPadRight,
        DPadDown,
        DPadLeft,
        /// <summary>
        /// Diagonals are values of their own, so DPadUp does not equal a held DPadRightUp.
        /// </summary>
        DPadUpLeft,
        DPadRightUp,
        DPadDownLeft,
        DPadRightDown
    }
}
