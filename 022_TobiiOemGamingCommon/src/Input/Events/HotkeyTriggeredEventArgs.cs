using System;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    /// <summary>
    /// Raised on either hotkey press or release; TriggeredOnRelease tells which edge fired.
    /// </summary>
    public class HotkeyTriggeredEventArgs : EventArgs
    {
        /// <summary>
        /// Will be true if the event is triggered when the hotkey is released, false if
        /// the event is triggered on key down
        /// </summary>
        public bool TriggeredOnRelease { get; private set; }

        public HotkeyTriggeredEventArgs(bool triggeredOnRelease)
        {
            TriggeredOnRelease = triggeredOnRelease;
        }
    }
}
