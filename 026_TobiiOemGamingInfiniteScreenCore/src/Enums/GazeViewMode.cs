namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Enums
{
	/// <summary>
	/// How gaze drives the view.
	/// </summary>
	public enum GazeViewMode
	{
		None,
		Direct,
		ExtendedView,
		FreeView
	}
}
