namespace Tobii.Oem.Gaming.VJoyAdapter
{
    /// <summary>
    /// HID usage ids of the vJoy axes.
    /// </summary>
    public enum HidUsage : uint
    {
        HID_USAGE_X = 0x30,
        HID_USAGE_Y = 0x31,
        HID_USAGE_Z = 0x32,
        HID_USAGE_RX = 0x33,
        HID_USAGE_RY = 0x34,
        HID_USAGE_RZ = 0x35,
        HID_USAGE_SL0 = 0x36,
        HID_USAGE_SL1 = 0x37,
        HID_USAGE_WHL = 0x38,
        HID_USAGE_POV = 0x39
    }

    /// <summary>
    /// Owner state of a vJoy device as the driver reports it.
    /// </summary>
    public enum VJoyDeviceStatus
    {
        VJD_STAT_OWN,
        VJD_STAT_FREE,
        VJD_STAT_BUSY,
        VJD_STAT_MISS,
        VJD_STAT_UNKN
    }

    public enum VJoyExecuteResult
    {
        Success,
        InvalidDeviceNumber,
        Failed
    }
}
