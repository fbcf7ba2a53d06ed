/*
 * Ties the shared infinite-screen HID feature to a VJoy device by passing the tracker, device,
 * factory and settings straight to the base class, adding no behaviour.
 */
using Tobii.Common.Mathematics;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;

using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

namespace Tobii.Oem.Gaming.InfiniteScreen.Core
{
    public class VJoyHidFeature : InfiniteScreenHidFeature
    {
        /// <summary>
        /// Taking a VJoy parameter fixes which device this feature drives.
        /// </summary>
        public VJoyHidFeature(ITobiiTracker tobiiTracker, VJoy vJoy, SettingsToMasterTypeFactory settingsToMasterTypeFactory, InfiniteScreenHidSettings settings)
            : base(tobiiTracker, vJoy, settingsToMasterTypeFactory, settings)
        {
        }
    }
}
