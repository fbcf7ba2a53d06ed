using System;
using Tobii.Oem.Gaming.VJoyAdapter;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Exceptions
{
	public class VJoyException : Exception
	{
		public VJoyException(string message) : base(message)
		{
		}

		/// <summary>
		/// The message names the device number, the create result and the device status.
		/// </summary>
		public VJoyException(uint deviceNumber, VJoyExecuteResult createResult, VJoyDeviceStatus deviceStatus)
			: base($"Could not create VJoy device #{deviceNumber}: {createResult}, device status {deviceStatus}")
		{
		}
	}
}
