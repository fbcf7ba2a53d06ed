/*
 * Device contract adding three rotation axes and three position axes.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	public interface I6AxisHid : IHid
	{
		HidAxis Yaw { get; }
		HidAxis Pitch { get; }
		HidAxis Roll { get; }

		HidAxis X { get; }
		HidAxis Y { get; }
		HidAxis Z { get; }
	}
}
