/*
 * Derives from InfiniteScreenHidFeature without adding behavior, giving tests a type they can
 * construct directly with their own tracker, output HID, factory and settings.
 */
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    public class InfiniteScreenFeatureForTest : InfiniteScreenHidFeature
    {
        /// <summary>
        /// Passes every argument unchanged, in the same order, to the base constructor.
        /// </summary>
        public InfiniteScreenFeatureForTest(ITobiiTracker tobiiTracker, I6AxisHid outputHid,
            SettingsToMasterTypeFactory settingsToMasterTypeFactory, InfiniteScreenHidSettings settings)
            : base(tobiiTracker, outputHid, settingsToMasterTypeFactory, settings)
        {
        }
    }
}
