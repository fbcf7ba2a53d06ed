/*
 * Lists an identifier for each XInput-style device by querying WMI for every Plug and Play
 * entity's DeviceID and keeping the IDs that contain "IG_". Each kept ID is reduced to its four
 * product-ID hex digits followed by its four vendor-ID hex digits, and IDs lacking either part are
 * dropped. The query runs on a thread-pool task that the caller blocks on, and an
 * AggregateException is unwrapped so that the first inner exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Tobii.Oem.Gaming.Common.Extensions;

namespace Tobii.Oem.Gaming.Common.Input {
    public static class XInputHelper {
        public static List<string> GetAllXInputDeviceGuids() {
            try {
                // Result blocks the calling thread until the WMI query finishes, and wraps any
                // failure in an AggregateException.
                return Task.Run(() => {
                    const string path = "Select DeviceID from Win32_PnPEntity";
                    using (var searcher = new ManagementObjectSearcher(path)) {
                        using (var pnpCollection = searcher.Get()) {
                            if (pnpCollection.IsNotNull()) {
                                return pnpCollection.Cast<ManagementBaseObject>()
                                    .Select(pnpEntity => pnpEntity.GetPropertyValue("DeviceID").ToString())
                                    .Where(pnpEntityDeviceId => pnpEntityDeviceId.Contains("IG_"))
                                    .Select(GetGuidData1FromPnPEntityDeviceId)
                                    .Where(guidData1 => guidData1.IsNotNull())
                                    .ToList();
                            }
                            return new List<string>();
                        }
                    }
                }).Result;
            } catch (AggregateException exception) {
                // The loop never gets past its first pass, because the throw leaves the method, so
                // only the first inner exception surfaces.
                if (exception.InnerExceptions.Any()) {
                    foreach (var innerException in exception.InnerExceptions) {
                        throw innerException;
                    }
                }
                // Reached only when there are no inner exceptions, and then the AggregateException
                // itself is rethrown.
                throw;
            }
        }

        /// <summary>
        /// For the ID "USB\VID_1234&amp;PID_ABCD&amp;IG_00", this returns "ABCD1234". The patterns
        /// accept only uppercase hex, so lowercase digits give null.
        /// </summary>
        private static string GetGuidData1FromPnPEntityDeviceId(string pnpEntityDeviceId) {
            var pidPattern = new Regex("PID_([0-9A-F]{4})");
            var vidPattern = new Regex("VID_([0-9A-F]{4})");

            var pidMatch = pidPattern.Match(pnpEntityDeviceId);
            var vidMatch = vidPattern.Match(pnpEntityDeviceId);

            if (!pidMatch.Success || !vidMatch.Success) {
                return null;
            }
            
            // The product ID comes first and the vendor ID second, giving an eight-character
            // string.
            return pidMatch.Groups[1].Value + vidMatch.Groups[1].Value;
        }
    }
}
