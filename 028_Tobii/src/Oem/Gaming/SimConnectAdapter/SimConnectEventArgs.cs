using System;
namespace Tobii.Oem.Gaming.SimConnectAdapter
{
    /// <summary>
    /// Carries the numeric id used when the event was subscribed, so listeners can cast it back to
    /// their enum.
    /// </summary>
    public class SimConnectEventArgs : EventArgs
    {

        public uint EventId;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventId"> Event Id</param>
        public SimConnectEventArgs(UInt32 eventId)
        {
            EventId = eventId;
        }
    }
}
