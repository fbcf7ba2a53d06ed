/*
 * Registry read helpers: one turns a value into an invariant-culture string, and the other lists
 * subkey names with retries.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using Tobii.Common.Logging;

namespace Tobii.Oem.Gaming.Common.Extensions
{
	public static class RegistryKeyExtensions
	{
		/// <summary>
		/// When the value is missing, GetValue returns null and Convert.ToString turns that into an
		/// empty string.
		/// </summary>
		public static string GetStringValue(this RegistryKey key, string valueName)
		{
			return Convert.ToString(key.GetValue(valueName), CultureInfo.InvariantCulture);
		}

		public static string[] GetSafeSubKeyNames(this RegistryKey key)
		{
			// Makes up to four attempts. Each IOException is logged and retried, other exceptions
			// propagate, and after the fourth failure an empty array is returned.
			var tries = 4;
			while (tries > 0)
			{
				try
				{
					tries--;
					return key.GetSubKeyNames();
				}
				catch (System.IO.IOException ex)
				{
					key.LogWarning($"IOException while searching through the installed applications, {(tries > 0 ? "will try again." : "no more tries, returning 'not found' as a result.")}", ex.ToString());
				}
			}
			key.LogWarning($"An attempt to get subkey names from the '{key.Name}' registry key failed. An empty subkey name list returned as a fallback value.");
			return new string[0];
		}
	}
}
