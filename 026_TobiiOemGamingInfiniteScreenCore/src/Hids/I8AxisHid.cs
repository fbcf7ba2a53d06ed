/*
 * Extends the six-axis device with two gaze axes, X and Y.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	public interface I8AxisHid : I6AxisHid
	{
		HidAxis GazeX { get; }
		HidAxis GazeY { get; }
	}
}
