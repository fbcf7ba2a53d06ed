/*
 * Defines one internal event identifier, SimConnectEventFrame, with value 1.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Core.HidApis
{
	internal enum SimConnectEvents
	{
		SimConnectEventFrame = 1
	}
}
