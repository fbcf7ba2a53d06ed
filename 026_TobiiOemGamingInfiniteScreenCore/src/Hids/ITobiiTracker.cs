/*
 * Eight-axis device that adds device info and a gaze-lost event.
 */
using System;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	public interface ITobiiTracker : I8AxisHid
	{
		event EventHandler GazeLost;

		TobiiTrackerDeviceInfo DeviceInfo { get; }
	}
}
