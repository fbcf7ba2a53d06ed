/*
 * Immutable event data for a mouse button change: the pixel position at that moment, which
 * MouseButton changed, and whether it went down (true) or up.
 */
using System;
using Tobii.Common.Mathematics;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public class MouseButtonEventArgs : EventArgs
    {
        public Vector2 CurrentPositionPx { get; private set; }
        public MouseButton Button { get; private set; }
        public bool IsDown { get; private set; }

        public MouseButtonEventArgs(Vector2 currentPositionPx, MouseButton button, bool isDown)
        {
            CurrentPositionPx = currentPositionPx;
            Button = button;
            IsDown = isDown;
        }
    }
}
