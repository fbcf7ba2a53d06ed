using vJoyInterface;

namespace Tobii.Oem.Gaming.VJoyAdapter
{
    /// <summary>
    /// The vJoy driver calls, by device number and axis.
    /// </summary>
    public static class VJoyInterfaceWrap
    {
        public static bool VJoyEnabled()
        {
            return NativeMethods.vJoyEnabled();
        }

        public static bool VJoyDeviceAxisExist(uint deviceNumber, HidUsage axis)
        {
            return NativeMethods.GetVJDAxisExist(deviceNumber, (uint)axis);
        }

        public static long VJoyDeviceAxisMin(uint deviceNumber, HidUsage axis)
        {
            long min = 0;
            // The native call's return value is not checked, so a failed read returns 0.
            NativeMethods.GetVJDAxisMin(deviceNumber, (uint)axis, ref min);
            return min;
        }

        public static long VJoyDeviceAxisMax(uint deviceNumber, HidUsage axis)
        {
            long max = 0;
            // A failed read returns 0 here as well, the same as for the minimum.
            NativeMethods.GetVJDAxisMax(deviceNumber, (uint)axis, ref max);
            return max;
        }

        public static VJoyDeviceStatus ReadVJoyDeviceStatus(uint deviceNumber)
        {
            var status = NativeMethods.GetVJDStatus(deviceNumber);
            // The range check assumes the statuses from OWN to MISS are contiguous in the enum.
            // Any other native code maps to VJD_STAT_UNKN, so the cast never yields an undefined
            // value.
            return status >= (int)VJoyDeviceStatus.VJD_STAT_OWN && status <= (int)VJoyDeviceStatus.VJD_STAT_MISS
                ? (VJoyDeviceStatus)status
                : VJoyDeviceStatus.VJD_STAT_UNKN;
        }

        /// <summary>
        /// A device this process already owns counts as acquired.
        /// </summary>
        public static bool AcquireVJoyDevice(uint deviceNumber)
        {
            var status = ReadVJoyDeviceStatus(deviceNumber);
            // AcquireVJD is called only for a free device. Busy, missing or unknown devices return
            // false without a driver call.
            return status == VJoyDeviceStatus.VJD_STAT_OWN ||
                   (status == VJoyDeviceStatus.VJD_STAT_FREE && NativeMethods.AcquireVJD(deviceNumber));
        }

        public static void RelinquishVJoyDevice(uint deviceNumber)
        {
            NativeMethods.RelinquishVJD(deviceNumber);
        }

        public static bool SetAxis(int value, uint deviceNumber, HidUsage axis)
        {
            return NativeMethods.SetAxis(value, deviceNumber, (uint)axis);
        }
    }
}
