// Stands in for the vJoy driver: the vJoyInterface.dll exports the vJoy adapter calls and the
// vJoyConfig tool that creates devices. Plain stand-in: the driver is enabled, devices 1 to 16
// start missing, a created device has the axes it was created with (range 0 to 32767), and axis
// values are taken and dropped. DirectInput (the SharpDX.DirectInput stand-in) lists the devices.
using System.Collections.Generic;

namespace vJoyInterface
{
    public static class NativeMethods
    {
        public const int StatusOwned = 0;
        public const int StatusFree = 1;
        public const int StatusBusy = 2;
        public const int StatusMissing = 3;

        private const long AxisMin = 0;
        private const long AxisMax = 32767;

        private static readonly object Lock = new object();
        private static readonly Dictionary<uint, HashSet<uint>> DeviceAxes = new Dictionary<uint, HashSet<uint>>();
        private static readonly HashSet<uint> Owned = new HashSet<uint>();

        public static bool vJoyEnabled()
        {
            return true;
        }

        public static int GetVJDStatus(uint rID)
        {
            lock (Lock)
            {
                return !DeviceAxes.ContainsKey(rID) ? StatusMissing : Owned.Contains(rID) ? StatusOwned : StatusFree;
            }
        }

        public static bool GetVJDAxisExist(uint rID, uint axis)
        {
            lock (Lock)
            {
                return DeviceAxes.TryGetValue(rID, out var axes) && axes.Contains(axis);
            }
        }

        public static bool GetVJDAxisMin(uint rID, uint axis, ref long min)
        {
            min = AxisMin;
            return GetVJDAxisExist(rID, axis);
        }

        public static bool GetVJDAxisMax(uint rID, uint axis, ref long max)
        {
            max = AxisMax;
            return GetVJDAxisExist(rID, axis);
        }

        public static bool AcquireVJD(uint rID)
        {
            lock (Lock)
            {
                if (!DeviceAxes.ContainsKey(rID))
                {
                    return false;
                }

                Owned.Add(rID);
                return true;
            }
        }

        public static void RelinquishVJD(uint rID)
        {
            lock (Lock)
            {
                Owned.Remove(rID);
            }
        }

        public static bool SetAxis(int value, uint rID, uint axis)
        {
            lock (Lock)
            {
                return Owned.Contains(rID) && DeviceAxes[rID].Contains(axis);
            }
        }

        /// <summary>The numbers of the devices that exist, each with its axes.</summary>
        public static IDictionary<uint, uint[]> GetDevices()
        {
            lock (Lock)
            {
                var devices = new SortedDictionary<uint, uint[]>();
                foreach (var device in DeviceAxes)
                {
                    devices.Add(device.Key, new List<uint>(device.Value).ToArray());
                }

                return devices;
            }
        }

        /// <summary>vJoyConfig: creates (or recreates) device rID with the given axes; 0 on success.</summary>
        public static int ConfigureDevice(uint rID, IEnumerable<uint> axes)
        {
            if (rID < 1 || rID > 16)
            {
                return -1;
            }

            lock (Lock)
            {
                DeviceAxes[rID] = new HashSet<uint>(axes);
                Owned.Remove(rID);
                return 0;
            }
        }
    }
}
