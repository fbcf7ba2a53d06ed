namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Enums
{
	/// <summary>
	/// The game window sizes a profile is tuned for. FreeTrack profiles pass the value on as the
	/// rotation multiplier, so the member counts 1.
	/// </summary>
	public enum WindowSize
	{
		InGameChromeless1280X1024 = 1
	}
}
