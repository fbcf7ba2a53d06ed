/*
 * Ties the shared infinite-screen HID feature to a SimConnectHid device by passing the tracker,
 * device, factory and settings straight to the base class, adding no behaviour.
 */
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
    public class SimConnectHidFeature : InfiniteScreenHidFeature
    {
        /// <summary>
        /// Taking a SimConnectHid rather than a general HID fixes which device this feature drives.
        /// </summary>
        public SimConnectHidFeature(ITobiiTracker tobiiTracker, SimConnectHid simConnectHid, SettingsToMasterTypeFactory settingsToMasterTypeFactory, InfiniteScreenHidSettings settings)
            : base(tobiiTracker, simConnectHid, settingsToMasterTypeFactory, settings)
        {
        }
    }
}
