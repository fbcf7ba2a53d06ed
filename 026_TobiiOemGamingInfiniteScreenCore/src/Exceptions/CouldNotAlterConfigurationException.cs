using System;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Exceptions
{
	/// <summary>
	/// A game's configuration file could not be changed for the tracker output.
	/// </summary>
	public class CouldNotAlterConfigurationException : Exception
	{
		public CouldNotAlterConfigurationException(string message) : base(message)
		{
		}
	}
}
