using System;
using System.Numerics;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Infrastructure.Input.Events
{
    public sealed class KeyEventArgs : EventArgs
    {
        public KeyboardKey Key { get; }

        public KeyEventArgs(SharpDX.DirectInput.Key key)
        {
            // Casts the DirectInput key code straight across, so every KeyboardKey value must
            // equal the matching SharpDX Key value.
            Key = (KeyboardKey)key;
        }
    }

    public class MouseButtonEventArgs : EventArgs
    {
        /// <summary>
        /// Cursor position in pixels carried with the button change.
        /// </summary>
        public Vector2 CurrentPositionPx { get; }
        public MouseButton Button { get; }
        /// <summary>
        /// True for a press, false for a release.
        /// </summary>
        public bool IsDown { get; }

        public MouseButtonEventArgs(Vector2 currentPositionPx, MouseButton button, bool isDown)
        {
            CurrentPositionPx = currentPositionPx;
            Button = button;
            IsDown = isDown;
        }
    }

    public class MouseMoveEventArgs : EventArgs
    {
        public Vector2 CurrentPositionPx { get; }
        /// <summary>
        /// Movement in pixels, separate from the absolute position above.
        /// </summary>
        public Vector2 DeltaPx { get; }

        public MouseMoveEventArgs(Vector2 currentPositionPx, Vector2 deltaPx)
        {
            CurrentPositionPx = currentPositionPx;
            DeltaPx = deltaPx;
        }
    }

    public class MouseWheelEventArgs : EventArgs
    {
        public Vector2 CurrentPositionPx { get; }
        /// <summary>
        /// Wheel movement as a float; the position above is in pixels.
        /// </summary>
        public float Delta { get; }

        public MouseWheelEventArgs(Vector2 currentPositionPx, float delta)
        {
            CurrentPositionPx = currentPositionPx;
            Delta = delta;
        }
    }

    public sealed class XInputControllerButtonEventArgs : EventArgs
    {
        public XInputControllerButton Button { get; }

        public XInputControllerButtonEventArgs(XInputControllerButton button)
        {
            Button = button;
        }
    }

    public sealed class XInputControllerStickEventArgs : EventArgs
    {
        public Vector2 Position { get; }

        public XInputControllerStickEventArgs(Vector2 position)
        {
            Position = position;
        }
    }

    public class XInputControllerTriggerEventArgs : EventArgs
    {
        /// <summary>
        /// Trigger position in its normalized form.
        /// </summary>
        public float TriggerPositionNormalized { get; }

        public XInputControllerTriggerEventArgs(float triggerPositionNormalized)
        {
            TriggerPositionNormalized = triggerPositionNormalized;
        }
    }

    public class WindowHandleEventArgs : EventArgs
    {
        public IntPtr NewWindowHandle { get; }

        public WindowHandleEventArgs(IntPtr newWindowHandle)
        {
            NewWindowHandle = newWindowHandle;
        }
    }
}
