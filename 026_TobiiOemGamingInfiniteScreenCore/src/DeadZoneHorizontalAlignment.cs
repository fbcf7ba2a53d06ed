namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	/// <summary>
	/// Horizontal placement of a dead zone on the screen.
	/// </summary>
	public enum DeadZoneHorizontalAlignment
	{
		Left,
		Center,
		Right,
		// The dead zones of the games name the centre so.
		CenterAligned = Center
	}
}
