using System.Collections.Generic;
using System.Linq;
using vJoyInterface;

namespace Tobii.Oem.Gaming.VJoyAdapter
{
    /// <summary>
    /// Finds and creates vJoy devices (numbers 1 to 16).
    /// </summary>
    public static class VJoyUtility
    {
        private const uint MaxDeviceNumber = 16;

        /// <summary>
        /// The axes a created device gets: the head rotation and position axes and two sliders.
        /// </summary>
        private static readonly HidUsage[] CreatedDeviceAxes =
        {
            HidUsage.HID_USAGE_X, HidUsage.HID_USAGE_Y, HidUsage.HID_USAGE_Z,
            HidUsage.HID_USAGE_RX, HidUsage.HID_USAGE_RY, HidUsage.HID_USAGE_RZ,
            HidUsage.HID_USAGE_SL0, HidUsage.HID_USAGE_SL1
        };

        public static IEnumerable<uint> FindAllExistingVJoyDevices()
        {
            return AllDeviceNumbers().Where(n => VJoyInterfaceWrap.ReadVJoyDeviceStatus(n) != VJoyDeviceStatus.VJD_STAT_MISS).ToList();
        }

        public static uint? FindFirstMissingDeviceNumber()
        {
            return AllDeviceNumbers().Where(n => VJoyInterfaceWrap.ReadVJoyDeviceStatus(n) == VJoyDeviceStatus.VJD_STAT_MISS)
                                     .Select(n => (uint?)n).FirstOrDefault();
        }

        /// <summary>
        /// Creates the device, or recreates it with the expected axes when it exists.
        /// </summary>
        public static VJoyExecuteResult ForceCreateVJoyDevice(uint deviceNumber)
        {
            if (deviceNumber < 1 || deviceNumber > MaxDeviceNumber)
            {
                return VJoyExecuteResult.InvalidDeviceNumber;
            }

            return NativeMethods.ConfigureDevice(deviceNumber, CreatedDeviceAxes.Select(a => (uint)a)) == 0
                ? VJoyExecuteResult.Success
                : VJoyExecuteResult.Failed;
        }

        private static IEnumerable<uint> AllDeviceNumbers()
        {
            for (uint n = 1; n <= MaxDeviceNumber; n++)
            {
                yield return n;
            }
        }
    }
}
