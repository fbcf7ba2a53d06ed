using System.Linq;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	/// <summary>
	/// A HID with head rotation (yaw, pitch, roll) and head position (x, y, z) axes, in that order,
	/// followed by any further axes a subclass adds.
	/// </summary>
	public abstract class SixAxisHid : Hid, I6AxisHid
	{
		protected SixAxisHid(HidAxis yaw, HidAxis pitch, HidAxis roll, HidAxis x, HidAxis y, HidAxis z, params HidAxis[] moreAxes)
			: base(new[] { yaw, pitch, roll, x, y, z }.Concat(moreAxes))
		{
			Yaw = yaw;
			Pitch = pitch;
			Roll = roll;
			X = x;
			Y = y;
			Z = z;
		}

		public HidAxis Yaw { get; }
		public HidAxis Pitch { get; }
		public HidAxis Roll { get; }

		public HidAxis X { get; }
		public HidAxis Y { get; }
		public HidAxis Z { get; }
	}
}
