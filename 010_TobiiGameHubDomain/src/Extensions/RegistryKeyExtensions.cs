/*
 * Registry helpers that tolerate transient read failures and return values as strings.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace Tobii.GameHub.Domain.Extensions
{
    public static class RegistryKeyExtensions
    {
        public static string[] GetSafeSubKeyNames(this RegistryKey key)
        {
            // Tries up to four times on IOException, then returns an empty array instead of
            // throwing.
            for (var retries = 4; retries > 0; retries--)
                try
                {
                    return key.GetSubKeyNames();
                }
                catch (IOException)
                {
                }

            return Array.Empty<string>();
        }

        public static string GetStringValue(this RegistryKey key, string valueName)
        {
            var value = key.GetValue(valueName);
            // A missing value comes back as null, which Convert.ToString turns into an empty
            // string.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
