/*
 * Tests whether a point lies in the zone, given the screen width and height.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	using System.Windows;

	public interface IDeadZone
	{
		bool Contains(Point point, int currentScreenWidth, int currentScreenHeight);
	}
}
