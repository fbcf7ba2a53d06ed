using System;
using Tobii.Common.Mathematics;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    /// <summary>
    /// Representation for mouse move event
    /// </summary>
    public class MouseMoveEventArgs : EventArgs
    {
        /// <summary>
        /// Absolute position with 0, 0 at the top left of the rendered screen
        /// </summary>
        public Vector2 CurrentPositionPx { get; private set; }

        /// <summary>
        /// Delta movement from previous event
        /// </summary>
        public Vector2 DeltaPx { get; private set; }

        /// <summary>
        /// Both values are taken as given; the delta is not computed here, so callers must keep it
        /// consistent with the previous position.
        /// </summary>
        public MouseMoveEventArgs(Vector2 currentPositionPx, Vector2 deltaPx)
        {
            CurrentPositionPx = currentPositionPx;
            DeltaPx = deltaPx;
        }
    }
}
