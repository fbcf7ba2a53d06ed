/*
 * Contract for an input device: identity GUIDs and name, optional configuration, an availability
 * check, activation, per-frame Read and Write with an interpolation factor, and its axis list.
 */
using System;
using System.Collections.Generic;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Hids
{
	public interface IHid
	{
		event EventHandler Disconnected;

		Guid ProductGuid { get; }
		Guid DeviceGuid { get; }
		string Name { get; }

		bool RequiresConfiguration { get; }
		void Configure();

		bool CheckAvailability();
		void Activate();
		void Deactivate();
		void Read(double interpolationFactor);
		void Write(double interpolationFactor);
		List<HidAxis> Axes { get; }
		void CenterAllAxis();
	}
}
