using System;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public class JoystickPointOfViewControllerEventArgs : EventArgs
    {
        public Guid JoystickId { get; private set; }
        /// <summary>
        /// Unit in degrees where 0 is up direction and 90 right direction.
        /// </summary>
        public int PointOfView { get; set; }

        /// <summary>
        /// PointOfView is stored unchecked and stays settable, so handlers can overwrite it; for
        /// example, 90 means right.
        /// </summary>
        public JoystickPointOfViewControllerEventArgs(Guid joystickId, int pointOfView)
        {
            JoystickId = joystickId;
            PointOfView = pointOfView;
        }
    }
}
