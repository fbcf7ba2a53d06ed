/*
 * Event data holding one read-only float trigger position, set in the constructor and never
 * changed afterwards.
 */
using System;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public class XInputControllerTriggerEventArgs : EventArgs
    {
        public float TriggerPositionNormalized { get; private set; }

        public XInputControllerTriggerEventArgs(float triggerPositionNormalized)
        {
            TriggerPositionNormalized = triggerPositionNormalized;
        }
    }
}
