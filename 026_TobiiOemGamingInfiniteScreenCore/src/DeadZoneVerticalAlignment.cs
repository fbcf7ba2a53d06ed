namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	/// <summary>
	/// Vertical placement of a dead zone on the screen.
	/// </summary>
	public enum DeadZoneVerticalAlignment
	{
		Top,
		Center,
		Bottom,
		// The dead zones of the games name the centre so.
		CenterAligned = Center
	}
}
