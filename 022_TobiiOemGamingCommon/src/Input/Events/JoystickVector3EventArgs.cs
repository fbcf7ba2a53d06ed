/*
 * Event data pairing a joystick's Guid, fixed at construction, with a Vector3 reading that stays
 * publicly settable.
 */
using System;
using Tobii.Common.Mathematics;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public class JoystickVector3EventArgs : EventArgs
    {
        public Guid JoystickId { get; private set; }
        public Vector3 Vector { get; set; }

        public JoystickVector3EventArgs(Guid joystickId, Vector3 vector)
        {
            JoystickId = joystickId;
            Vector = vector;
        }
    }
}
