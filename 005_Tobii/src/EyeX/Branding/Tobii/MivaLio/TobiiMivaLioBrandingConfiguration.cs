/*
 * Supplies default settings for a branding as string key/value pairs, each one a flag set to
 * "false", and reports null for both feature lists.
 */
using System.Collections.Generic;
using Tobii.EyeX.Branding.Framework;

namespace Tobii.EyeX.Branding.Tobii.MivaLio
{
    internal class TobiiMivaLioBrandingConfiguration : IBrandingConfiguration
    {
        /// <summary>
        /// Implemented explicitly, so it can only be called through an IBrandingConfiguration
        /// reference. A new array is built on each call, so a caller that changes one result does
        /// not affect later calls.
        /// </summary>
        KeyValuePair<string, string>[] IBrandingConfiguration.GetSettingDefaults()
        {
            return new[]
            {
                new KeyValuePair<string, string>("_presence_dimscreen_enabled", "false"),
                new KeyValuePair<string, string>("_presence_turnoffdisplay_enabled", "false"),
                new KeyValuePair<string, string>("_presence_suspendworkstation_enabled", "false"),
                new KeyValuePair<string, string>("_security_windowslock_enabled", "false"),
                new KeyValuePair<string, string>("_synatouchpad_touchclick_enabled", "false"),
                new KeyValuePair<string, string>("_synatouchpad_touchpadgazescroll_enabled", "false"),
                new KeyValuePair<string, string>("_synatouchpad_touchpadgazepinch_enabled", "false"),
                new KeyValuePair<string, string>("_ptptouchpad_warp_enabled", "false"),
                new KeyValuePair<string, string>("_ptptouchpad_scroll_enabled", "false"),
                new KeyValuePair<string, string>("_mouse_motionwarp_enabled", "false"),
                new KeyValuePair<string, string>("_windows_alttab_enabled", "false"),
                new KeyValuePair<string, string>("_windows_wintab_enabled", "false"),
                new KeyValuePair<string, string>("_windows_snapassist_enabled", "false"),
                new KeyValuePair<string, string>("_logs_transmitlogging", "false"),
                new KeyValuePair<string, string>("_statistics_transmitusagedata", "false"),
            };
        }

        /// <summary>
        /// Returns null rather than an empty array, so code that reads this result must handle null
        /// before iterating.
        /// </summary>
        public BrandableFeature[] GetAvailableFeatures()
        {
            return null;
        }

        /// <summary>
        /// Also null rather than an empty array, like the list of available features.
        /// </summary>
        public BrandableFeature[] GetUnavailableFeatures()
        {
            return null;
        }
    }
}
