/*
 * Keeps the application's values under Software\InfiniteScreen through the inherited RegistryKey:
 * a stored vJoy device number and a first-run flag that is set on its first read.
 */
using Tobii.Oem.Gaming.Common.Registry;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
	/// <summary>
	/// The application's own values in the current user's registry.
	/// </summary>
	public class InfiniteScreenRegistryKey : CurrentUserRegistryKey
	{
		private const string VJoyDeviceNumberValueName = "VJoyDeviceNumber";
		private const string FirstRunDoneValueName = "FirstRunDone";

		public InfiniteScreenRegistryKey() : base(@"Software\InfiniteScreen")
		{
		}

		public uint? VJoyDeviceNumber
		{
			// The number is written as an int, so a missing value or one of any other type reads
			// as null.
			get { return RegistryKey.GetValue(VJoyDeviceNumberValueName) is int value ? (uint?)value : null; }
			set
			{
				if (value.HasValue)
				{
					RegistryKey.SetValue(VJoyDeviceNumberValueName, (int)value.Value);
				}
				else
				{
					// Passing false means clearing a value that is already absent does not throw.
					RegistryKey.DeleteValue(VJoyDeviceNumberValueName, false);
				}
			}
		}

		/// <summary>
		/// True until it has been read once.
		/// </summary>
		public bool IsFirstRun
		{
			get
			{
				if (RegistryKey.GetValue(FirstRunDoneValueName) != null)
				{
					return false;
				}

				// Reading has a side effect: once this flag exists, every later read returns
				// false, in this run and in later ones.
				RegistryKey.SetValue(FirstRunDoneValueName, 1);
				return true;
			}
		}
	}
}
