/*
 * Names the ways a dead zone's size is scaled or measured.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	public enum DeadZoneScaleType
	{
		None,
		ScaleByHorizontal,
		ScaleByVertical,
		Pixels,
		ScreenProportional
	}
}
