using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.GameHub.Infrastructure.Input
{
    /// <summary>
    /// Finds XInput devices by listing Plug and Play entities through WMI.
    /// </summary>
    public static class XInputHelper
    {
        /// <summary>
        /// The WMI query runs on a thread-pool thread. The set removes duplicate IDs from devices
        /// that share a VID and PID.
        /// </summary>
        public static async Task<ISet<string>> GetAllXInputDeviceGuidsAsync()
        {
            return await Task.Run(() => new HashSet<string>(QueryPnpEntitiesForXinputDevices()));
        }

        // Query all PnP entities and assume that any 'IG_' device is an XInput device.
        private static ICollection<string> QueryPnpEntitiesForXinputDevices()
        {
            using (var searcher = new ManagementObjectSearcher("Select DeviceID from Win32_PnPEntity"))
            {
                using (var collection = searcher.Get())
                {
                    if (collection.IsNotNull())
                    {
                        // Only IDs containing "IG_" are kept. Entries where either the VID or the
                        // PID cannot be parsed are dropped as null.
                        return collection.Cast<ManagementBaseObject>()
                            .Select(pnpEntity => pnpEntity.GetPropertyValue("DeviceID").ToString())
                            .Where(pnpEntityDeviceId => pnpEntityDeviceId.Contains("IG_"))
                            .Select(GetGuidData1FromPnPEntityDeviceId)
                            .Where(guidData1 => guidData1.IsNotNull()).ToList();
                    }

                    return new List<string>();
                }
            }
        }

        // PnP entity deivce ID looks like:
        // HID\VID_045E&PID_028E&IG_00\...
        // That means product id (PID) and vendor id (VID) together make up data1
        // See https://en.wikipedia.org/wiki/Universally_unique_identifier#Encoding , for identifying
        // how XInput stores VID and PID.
        private static string GetGuidData1FromPnPEntityDeviceId(string pnpEntityDeviceId)
        {
            // For "HID\VID_045E&PID_028E&IG_00" this returns "028E045E": PID first, then VID. Only
            // uppercase hex digits match.
            var productIdMatch = new Regex("PID_([0-9A-F]{4})").Match(pnpEntityDeviceId);
            var vendorIdMatch = new Regex("VID_([0-9A-F]{4})").Match(pnpEntityDeviceId);
            if (!productIdMatch.Success || !vendorIdMatch.Success)
            {
                return null;
            }

            return productIdMatch.Groups[1].Value + vendorIdMatch.Groups[1].Value;
        }
    }
}
