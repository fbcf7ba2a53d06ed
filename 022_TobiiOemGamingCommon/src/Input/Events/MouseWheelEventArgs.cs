using System;
using Tobii.Common.Mathematics;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public class MouseWheelEventArgs : EventArgs
    {
        /// <summary>
        /// Absolute position with 0, 0 at the top left of the rendered screen
        /// </summary>
        public Vector2 CurrentPositionPx { get; private set; }

        /// <summary>
        /// Delta is stored as given; no unit conversion or scaling happens in this class.
        /// </summary>
        public float Delta { get; private set; }

        public MouseWheelEventArgs(Vector2 currentPositionPx, float delta)
        {
            CurrentPositionPx = currentPositionPx;
            Delta = delta;
        }
    }
}
