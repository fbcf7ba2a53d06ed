namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	/// <summary>
	/// A HID with head rotation (yaw, pitch, roll), head position (x, y, z) and gaze (x, y) axes.
	/// </summary>
	public abstract class EightAxisHid : SixAxisHid, I8AxisHid
	{
		protected EightAxisHid(HidAxis yaw, HidAxis pitch, HidAxis roll, HidAxis x, HidAxis y, HidAxis z, HidAxis gazeX, HidAxis gazeY)
			: base(yaw, pitch, roll, x, y, z, gazeX, gazeY)
		{
			GazeX = gazeX;
			GazeY = gazeY;
		}

		public HidAxis GazeX { get; }
		public HidAxis GazeY { get; }
	}
}
