namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Enums
{
	/// <summary>
	/// How head movement drives the view.
	/// </summary>
	public enum HeadViewMode
	{
		None,
		Direct,
		Dynamic
	}
}
