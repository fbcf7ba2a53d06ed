using System;
using System.Collections.Generic;
using System.Numerics;
using Tobii.GameHub.Infrastructure.Input.Events;
using Tobii.GameHub.Next.Core.Model;
using SharpDXState = SharpDX.XInput.State;

namespace Tobii.GameHub.Infrastructure.Input
{
    /// <summary>
    /// A device that the input refresh thread polls.
    /// </summary>
    public interface IRefreshableDevice
    {
        /// <summary>
        /// Takes no arguments; each device decides for itself whether it is ready to be polled.
        /// </summary>
        void Refresh();
    }

    public interface IKeyboard
    {
        event EventHandler<KeyEventArgs> KeyDown;
        event EventHandler<KeyEventArgs> KeyUp;

        /// <summary>
        /// Current state, readable without subscribing to the events.
        /// </summary>
        IEnumerable<KeyboardKey> PressedKeys { get; }
        bool IsPressed(KeyboardKey key);
    }

    public interface IMouse
    {
        event EventHandler<MouseButtonEventArgs> MouseDown;
        event EventHandler<MouseButtonEventArgs> MouseUp;
        event EventHandler<MouseMoveEventArgs> MouseMove;
        event EventHandler<MouseWheelEventArgs> MouseWheel;

        Vector2 CurrentMousePosition { get; }
        /// <summary>
        /// A list of every button held now.
        /// </summary>
        List<MouseButton> PressedButtons { get; }
        bool IsMouseButtonPressed(MouseButton mouseButton);
    }

    public interface IJoystick
    {
        event EventHandler<JoystickButtonEventArgs> ButtonDown;
        event EventHandler<JoystickButtonEventArgs> ButtonUp;

        /// <summary>
        /// Buttons held on every attached joystick, combined into one list.
        /// </summary>
        List<JoystickButton> AllPressedButtonsOnAllJoysticks { get; }
        bool IsButtonPressed(JoystickButton button);
    }

    public interface IXInputController
    {
        event EventHandler<XInputControllerButtonEventArgs> ButtonDown;
        event EventHandler<XInputControllerButtonEventArgs> ButtonUp;
        event EventHandler<XInputControllerStickEventArgs> LeftStickMoved;
        event EventHandler<XInputControllerStickEventArgs> RightStickMoved;
        event EventHandler<XInputControllerTriggerEventArgs> LeftTriggerMoved;
        event EventHandler<XInputControllerTriggerEventArgs> RightTriggerMoved;

        List<XInputControllerButton> PressedButtons { get; }
        Vector2 LeftStickPositionNormalized { get; }
        Vector2 RightStickPositionNormalized { get; }
        float LeftTriggerPositionNormalized { get; }
        float RightTriggerPositionNormalized { get; }
        /// <summary>
        /// Whether a controller occupies this slot.
        /// </summary>
        bool IsPluggedIn { get; }
        bool IsButtonPressed(XInputControllerButton button);
    }

    /// <summary>
    /// One XInput controller slot.
    /// </summary>
    public interface IXInputControllerDevice
    {
        bool IsConnected { get; }
        /// <summary>
        /// Returns a SharpDX State snapshot; IsConnected says whether a controller is there to
        /// read.
        /// </summary>
        SharpDXState GetState();
    }

    public interface IXInputControllerDeviceCreator
    {
        /// <summary>
        /// One device per XInput user index; XInput defines four slots.
        /// </summary>
        IXInputControllerDevice Create(SharpDX.XInput.UserIndex userIndex);
    }
}
