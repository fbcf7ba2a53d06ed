namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	/// <summary>
	/// What the connected eye tracker offers, and the screen it tracks.
	/// </summary>
	public class TobiiTrackerDeviceInfo
	{
		public bool IsHeadPoseSupported { get; set; }

		public double ScreenWidthInPixels { get; set; } = 1920;

		public double ScreenHeightInPixels { get; set; } = 1080;

		public double GazeTrackingFrequency { get; set; } = 60;

		public double HeadTrackingFrequency { get; set; } = 60;
	}
}
