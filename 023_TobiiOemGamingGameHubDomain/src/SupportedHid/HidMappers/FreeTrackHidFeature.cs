/*
 * Ties the infinite-screen HID feature to FreeTrack by giving the base class a FreeTrack instance,
 * adding no behaviour of its own.
 */
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.Common;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers
{
    public class FreeTrackHidFeature : InfiniteScreenHidFeature
    {
        /// <summary>
        /// Passes every argument unchanged to the base constructor, which does all the setup.
        /// </summary>
        public FreeTrackHidFeature(ITobiiTracker tobiiTracker, FreeTrack freeTrack, SettingsToMasterTypeFactory settingsToMasterTypeFactory, InfiniteScreenHidSettings settings)
            : base(tobiiTracker, freeTrack, settingsToMasterTypeFactory, settings)
        {
        }
    }
}
