/*
 * Polls XInput gamepads and turns their raw state into pressed-button lists, normalized stick and
 * trigger values, and change events. One device wrapper is created for each of the four slots, and
 * one of them is selected. Each Refresh reads the selected pad, skips the read if its packet
 * number has not changed, and compares the new state with the one stored from the last call. From
 * that comparison it raises button down and up events and stick and trigger events. The stored
 * previous state and PressedButtons are shared between Refresh, ResetState and the public
 * properties, so those properties show the last state Refresh accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Tobii.GameHub.Infrastructure.Input.Events;
using Tobii.GameHub.Next.Core.Model;
using Tobii.Gaming.Common.Net.Abstractions;
using SharpDXState = SharpDX.XInput.State;
using SharpDXGamepadButtonFlags = SharpDX.XInput.GamepadButtonFlags;

namespace Tobii.GameHub.Infrastructure.Input
{
    public class XInputController : IRefreshableDevice, IXInputController
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be invoked without a null check even
        /// when nothing is subscribed.
        /// </summary>
        public event EventHandler<XInputControllerButtonEventArgs> ButtonDown = (c, e) => {};
        public event EventHandler<XInputControllerButtonEventArgs> ButtonUp = (c, e) => {};
        public event EventHandler<XInputControllerStickEventArgs> LeftStickMoved = (c, e) => {};
        public event EventHandler<XInputControllerStickEventArgs> RightStickMoved = (c, e) => {};
        public event EventHandler<XInputControllerTriggerEventArgs> LeftTriggerMoved = (c, e) => { };
        public event EventHandler<XInputControllerTriggerEventArgs> RightTriggerMoved = (c, e) => { };

        public List<XInputControllerButton> PressedButtons { get; private set; }
        /// <summary>
        /// These four values are computed from the stored previous state. After a reset that state
        /// is all zeros, so they read as zero.
        /// </summary>
        public Vector2 LeftStickPositionNormalized => GetLeftStickPositionNormalized(_previousXInputstate);
        public Vector2 RightStickPositionNormalized => GetRightStickPositionNormalized(_previousXInputstate);
        public float LeftTriggerPositionNormalized => GetLeftTriggerPositionNormalized(_previousXInputstate);
        public float RightTriggerPositionNormalized => GetRightTriggerPositionNormalized(_previousXInputstate);
        /// <summary>
        /// This reports on the selected slot only. While nothing is connected, that is the first
        /// slot or the last one that was selected.
        /// </summary>
        public bool IsPluggedIn => _selectedXInputController.IsConnected;

        private readonly ILogger _logger;
        private readonly List<IXInputControllerDevice> allXInputControllers;
        
        private IXInputControllerDevice _selectedXInputController;
        /// <summary>
        /// A PacketNumber of -1 marks that no state has been recorded yet. Refresh and ResetState
        /// rely on this marker.
        /// </summary>
        private SharpDXState _previousXInputstate;

        public XInputController(IXInputControllerDeviceCreator xInputControllerDeviceCreator,
                                ILogger logger)
        {
            _logger = logger;
            PressedButtons = new List<XInputControllerButton>();
            
            // Reset previous state
            _previousXInputstate.PacketNumber = -1;

            // We create a C# object that wraps a SharpDX XInput device for each from Xinput exposed 
            // controller slot, i.e. 4 in total
            allXInputControllers = new List<IXInputControllerDevice>
            {
                xInputControllerDeviceCreator.Create(SharpDX.XInput.UserIndex.One),
                xInputControllerDeviceCreator.Create(SharpDX.XInput.UserIndex.Two),
                xInputControllerDeviceCreator.Create(SharpDX.XInput.UserIndex.Three),
                xInputControllerDeviceCreator.Create(SharpDX.XInput.UserIndex.Four)
            };

            // The first slot is selected up front, so a device is always selected even if none is
            // connected. The call below leaves this choice unchanged when it finds no connected
            // pad.
            _selectedXInputController = allXInputControllers.First();
            
            // Automatically detects more than one controller 
            // but might generate problems based on bad controllers.
            SelectFirstConnectedXinputDevice();
        }

        public bool IsButtonPressed(XInputControllerButton button)
        {
            return PressedButtons.Contains(button);
        }

        public void Refresh()
        {
            // When the pad goes away, ResetState releases everything it reported as held, and then
            // every slot is searched again for a connected pad.
            if (!_selectedXInputController.IsConnected)
            {
                ResetState();
                SelectFirstConnectedXinputDevice();
            }
            
            if (!_selectedXInputController.IsConnected)
                return;
            
            // Only the selected pad is read; input from other connected pads is ignored.
            var currentXInputState = _selectedXInputController.GetState();
            
            // Compare the current state with the last state to determine
            // if anything has changed since our last call, since we don't
            // want to create duplicate events 
            if (_previousXInputstate.PacketNumber == currentXInputState.PacketNumber)
                return;

            // A copy is taken before the list is rebuilt, so ButtonUp can be raised below for
            // buttons that were held before this state.
            var previouslyPressedButtons = PressedButtons.ToList();
            PressedButtons.Clear();

            // Use reflection to get count of possible enum values
            var xInputControllerButtonCount = Enum.GetNames(typeof(XInputControllerButton)).Length;

            // Loops through the all possible buttons to determine if the button is pressed...
            for (var xInputControllerButtonValue = 0; 
                xInputControllerButtonValue < xInputControllerButtonCount; 
                xInputControllerButtonValue++)
            {
                // This relies on the enum values running from 0 to count-1. Triggers count as
                // buttons here, so they appear in PressedButtons too.
                var xInputControllerButton = (XInputControllerButton) xInputControllerButtonValue;
                if (IsButtonPressed(xInputControllerButton, currentXInputState))
                {
                    PressedButtons.Add(xInputControllerButton);
                }
            }
            
            foreach (var pressedButton in PressedButtons)
            {
                // A button counts as newly down only if it was not pressed in the stored previous
                // state.
                if (!IsButtonPressed(pressedButton, _previousXInputstate))
                    ButtonDown(this, new XInputControllerButtonEventArgs(pressedButton));
            }

            foreach (var previouslyPressedButton in previouslyPressedButtons)
            {
                // Each button held last time but absent from the new state raises ButtonUp once.
                if (!IsButtonPressed(previouslyPressedButton, currentXInputState))
                    ButtonUp(this, new XInputControllerButtonEventArgs(previouslyPressedButton));
            }

            // Event generation for controller sticks and triggers
            var changeDetectionResolution = 0.01f;
            // All the "previous" values are read before _previousXInputstate is overwritten at the
            // end of the method.
            var previousXInputState = _previousXInputstate;
            var previousLeftStickPosition = GetLeftStickPositionNormalized(previousXInputState);
            var previousRightStickPosition = GetRightStickPositionNormalized(previousXInputState);
            var previousLeftTriggerPosition = GetLeftTriggerPositionNormalized(previousXInputState);
            var previousRightTriggerPosition = GetRightTriggerPositionNormalized(previousXInputState);
            var leftStickPosition = GetLeftStickPositionNormalized(currentXInputState);
            var rightStickPosition = GetRightStickPositionNormalized(currentXInputState);
            var leftTriggerPosition = GetLeftTriggerPositionNormalized(currentXInputState);
            var rightTriggerPosition = GetRightTriggerPositionNormalized(currentXInputState);

            // With a resolution of 0.01, a stick X going from 0.412 to 0.418 stays in bucket 41
            // and raises nothing, while 0.421 lands in bucket 42 and raises LeftStickMoved.
            if (ValueChanged(previousLeftStickPosition, leftStickPosition, changeDetectionResolution))
                LeftStickMoved(this, new XInputControllerStickEventArgs(leftStickPosition));

            if (ValueChanged(previousRightStickPosition, rightStickPosition, changeDetectionResolution))
                RightStickMoved(this, new XInputControllerStickEventArgs(rightStickPosition));

            if (ValueChanged(previousLeftTriggerPosition, leftTriggerPosition, changeDetectionResolution))
                LeftTriggerMoved(this, new XInputControllerTriggerEventArgs(leftTriggerPosition));

            if (ValueChanged(previousRightTriggerPosition, rightTriggerPosition, changeDetectionResolution))
                RightTriggerMoved(this, new XInputControllerTriggerEventArgs(rightTriggerPosition));

            // At last, set the current inputs to become the previous inputs
            _previousXInputstate = currentXInputState;
        }

        /// <summary>
        /// Runs on every Refresh while the pad is unplugged. The -1 check below makes only the
        /// first call after a disconnect emit events; later calls return early.
        /// </summary>
        private void ResetState()
        {
            // Clear all the state we know to indicate no cotroller is present
            if (_previousXInputstate.PacketNumber == -1)
                return;
            
            // A ButtonUp is raised for every button still held, so subscribers do not see buttons
            // stuck down after the pad disappears.
            foreach (var pressedButton in PressedButtons)
            {
                ButtonUp(this, new XInputControllerButtonEventArgs(pressedButton));
            }
            
            PressedButtons.Clear();

            // Sticks and triggers are forced to zero with events, whatever their last values were.
            LeftStickMoved(this, new XInputControllerStickEventArgs(Vector2.Zero));
            RightStickMoved(this, new XInputControllerStickEventArgs(Vector2.Zero));
            LeftTriggerMoved(this, new XInputControllerTriggerEventArgs(0));
            RightTriggerMoved(this, new XInputControllerTriggerEventArgs(0));
            
            // Reset previous state
            _previousXInputstate = new SharpDXState {PacketNumber = -1};
        }

        /**
         * Selects the first connected XInput device from the list of all XInput devices.
         */
        private void SelectFirstConnectedXinputDevice()
        {
            // Slots are searched in order one to four, and the first connected one wins.
            foreach (var xInputDevice in allXInputControllers)
            {
                if (!xInputDevice.IsConnected)
                    continue;
                
                _selectedXInputController = xInputDevice;
                _logger.Write(LogEntrySeverity.Info, "XInput Gamepad Device found");
                return;
            }
        }

        /// <summary>
        /// Maps an abstract button onto the XInput state. Triggers have no flag, so they are
        /// pressed once their normalized value is above zero. That means a raw value of 3 or more,
        /// since the trigger dead zone is 2.55 raw.
        /// </summary>
        private static bool IsButtonPressed(XInputControllerButton button, SharpDXState state)
        {
            var gamepadButtonFlags = state.Gamepad.Buttons;
            switch (button)
            {
                // None and any value with no case are never pressed.
                case XInputControllerButton.None:
                    return false;
                case XInputControllerButton.A:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.A);
                case XInputControllerButton.B:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.B);
                case XInputControllerButton.X:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.X);
                case XInputControllerButton.Y:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.Y);
                case XInputControllerButton.DPadLeft:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.DPadLeft);
                case XInputControllerButton.DPadRight:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.DPadRight);
                case XInputControllerButton.RightTrigger:
                    return GetRightTriggerPositionNormalized(state) > 0;
                case XInputControllerButton.LeftTrigger:
                    return GetLeftTriggerPositionNormalized(state) > 0;
                case XInputControllerButton.RightStickButton:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.RightThumb);
                case XInputControllerButton.LeftStickButton:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.LeftThumb);
                case XInputControllerButton.LeftBumper:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.LeftShoulder);
                case XInputControllerButton.RightBumper:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.RightShoulder);
                case XInputControllerButton.DPadUp:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.DPadUp);
                case XInputControllerButton.DPadDown:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.DPadDown);
                case XInputControllerButton.Start:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.Start);
                case XInputControllerButton.Back:
                    return gamepadButtonFlags.HasFlag(SharpDXGamepadButtonFlags.Back);
                default:
                    return false;
            }
        }
        
        private static Vector2 GetLeftStickPositionNormalized(SharpDXState state)
        {
            // The stick axes are signed 16-bit. With a maximum of 32766 and a dead zone of 0.15,
            // raw (16383, 0) gives (16383 - 4914.9) / (32766 - 4914.9) ≈ 0.412, which becomes
            // (0.412, 0).
            return ExcludeCircularDeadZoneAndNormalizeAgainstMaxValue(
                new Vector2(state.Gamepad.LeftThumbX, state.Gamepad.LeftThumbY), 32766f, 0.15f);
        }
        
        private static Vector2 GetRightStickPositionNormalized(SharpDXState state)
        {
            return ExcludeCircularDeadZoneAndNormalizeAgainstMaxValue(
                new Vector2(state.Gamepad.RightThumbX, state.Gamepad.RightThumbY), 32766f, 0.15f);
        }

        private static float GetLeftTriggerPositionNormalized(SharpDXState state)
        {
            // With a maximum of 255 and a dead zone of 0.01, the raw dead zone is 2.55. A raw
            // value of 2 gives 0, 3 gives about 0.0018, and 255 gives 1.
            return ExcludeDeadZoneAndNormalizeAgainstMaxValue(state.Gamepad.LeftTrigger, byte.MaxValue, 0.01f);
        }
        
        private static float GetRightTriggerPositionNormalized(SharpDXState state)
        {
            return ExcludeDeadZoneAndNormalizeAgainstMaxValue(state.Gamepad.RightTrigger, byte.MaxValue, 0.01f);
        }

        //https://gamedev.stackexchange.com/questions/17054/calculating-a-circular-deadzone
        private static Vector2 ExcludeCircularDeadZoneAndNormalizeAgainstMaxValue(Vector2 valuesRaw, float valueMaxRaw, float deadZoneNormalized)
        {
            // Determine how far the controller is pushed
            float magnitudeRaw = Math.Min(valuesRaw.Length(), valueMaxRaw);
            
            // Calculate dead zone in raw values
            float deadZoneRaw = deadZoneNormalized * valueMaxRaw;
            
            // Return 0 if in dead zone
            var normalizedValues = Vector2.Zero;
            // Normalize is only reached when the magnitude is above the dead zone, so a zero
            // vector is never normalized.
            if (magnitudeRaw > deadZoneRaw)
            {
                normalizedValues = Vector2.Normalize(valuesRaw);
                normalizedValues = Vector2.Multiply(normalizedValues, (magnitudeRaw - deadZoneRaw) / (valueMaxRaw - deadZoneRaw));
            }
            
            return normalizedValues;
        }
        
        //https://gamedev.stackexchange.com/questions/17054/calculating-a-circular-deadzone
        private static float ExcludeDeadZoneAndNormalizeAgainstMaxValue(float valueRaw, float valueMaxRaw, float deadZoneNormalized)
        {
            // Set the value to the max abs value
            valueRaw = Math.Min(valueRaw, valueMaxRaw);
            
            // Calculate dead zone in raw values
            float deadZoneRaw = deadZoneNormalized * valueMaxRaw;
            
            // Return 0 if in dead zone
            var normalizedValue = 0f;
            if (valueRaw > deadZoneRaw) 
            {
                normalizedValue = (valueRaw - deadZoneRaw) / (valueMaxRaw - deadZoneRaw);      
            }
            
            return normalizedValue;
        }

        /// <summary>
        /// Reports a change whenever a value crosses between zero and non-zero, whatever the
        /// resolution. For example, 0 to 0.002 is a change. Otherwise it compares the values
        /// truncated into resolution-sized buckets, which cuts down on event noise.
        /// </summary>
        private static bool ValueChanged(float prev, float cur, float changeDetectionResolution)
        {
            var prevIsNonZero = prev != 0;
            var curIsNonZero = cur != 0;
            
            // If previous is on or off while cur is not or vice versa
            if (prevIsNonZero ^ curIsNonZero)
                return true;
            
            // A resolution too small to divide by safely falls back to exact comparison.
            if (changeDetectionResolution > float.Epsilon)
                return ((int)(prev / changeDetectionResolution)) != ((int)(cur / changeDetectionResolution));
            else
                return prev != cur;
        }
        
        private static bool ValueChanged(Vector2 prev, Vector2 cur, float changeDetectionResolution)
        {
            // A stick counts as moved if either axis changed.
            return ValueChanged(prev.X, cur.X, changeDetectionResolution) || ValueChanged(prev.Y, cur.Y, changeDetectionResolution);
        }
    }
}
