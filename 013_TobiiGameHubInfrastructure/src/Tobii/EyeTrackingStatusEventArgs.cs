/*
 * Event data saying whether a tracker is connected and whether head pose is supported.
 */
using System;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    public class EyeTrackingStatusEventArgs : EventArgs
    {
        public bool IsTrackerConnected { get; set; }
        public bool IsHeadPoseSupported { get; set; }
    }
}
