namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	/// <summary>
	/// A HID with head rotation (yaw, pitch, roll), head position (x, y, z) and gaze (x, y) axes.
	/// </summary>
	public abstract class EightAxisHid : Hid, I8AxisHid
	{
		protected EightAxisHid(HidAxis yaw, HidAxis pitch, HidAxis roll, HidAxis x, HidAxis y, HidAxis z, HidAxis gazeX, HidAxis gazeY)
			: base(new[] { yaw, pitch, roll, x, y, z, gazeX, gazeY })
		{
			Yaw = yaw;
			Pitch = pitch;
			Roll = roll;
			X = x;
			Y = y;
			Z = z;
			GazeX = gazeX;
			GazeY = gazeY;
		}

		public HidAxis Yaw { get; }
		public HidAxis Pitch { get; }
		public HidAxis Roll { get; }

		public HidAxis X { get; }
		public HidAxis Y { get; }
		public HidAxis Z { get; }

		public HidAxis GazeX { get; }
		public HidAxis GazeY { get; }
	}
}
