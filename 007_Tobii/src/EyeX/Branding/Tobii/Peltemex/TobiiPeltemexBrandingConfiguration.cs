using System.Collections.Generic;
using System.Linq;
using Tobii.EyeX.Branding.Framework;

namespace Tobii.EyeX.Branding.Tobii.Peltemex
{
    class TobiiPeltemexBrandingConfiguration : IBrandingConfiguration
    {
        KeyValuePair<string, string>[] IBrandingConfiguration.GetSettingDefaults()
        {
            // The initializer calls Add, so a repeated key throws ArgumentException when this
            // runs. Each setting must appear exactly once.
            var defaults = new Dictionary<string, string>
            {
                // Presence
                //--------------------------
                // disable dim screen
                { "_presence_dimscreen_enabled", "false"},
                // disable turn off display
                { "_presence_turnoffdisplay_enabled", "false"},

                // Security
                //--------------------------
                // disable lock workstation
                {"_security_windowslock_enabled", "false"},

                // SynaTouchpad
                //--------------------------
                // disable touchclick
                {"_synatouchpad_touchclick_enabled", "false"},
                // disable touchpad-gaze-scroll
                {"_synatouchpad_touchpadgazescroll_enabled", "false"},
                // disable touchpad-gaze-pinch
                {"_synatouchpad_touchpadgazepinch_enabled", "false"},

                // PtpTouchpad
                //--------------------------
                //disable gaze warp
                {"_ptptouchpad_warp_enabled", "false"},
                //disable gaze scroll
                {"_ptptouchpad_scroll_enabled", "false"},

                // Mouse
                //--------------------------
                // disable mouse motion warp
                {"_mouse_motionwarp_enabled", "false"},

                //Windows
                //-------------------------
                //enable ALT+TAB
                {"_windows_alttab_enabled", "true"},
                //enable WIN+TAB
                {"_windows_wintab_enabled", "true"},
                //enable Snap Assist
                {"_windows_snapassist_enabled", "true"},

                // Logs
                //--------------------------
                // disable transmit logging
                {"_logs_transmitlogging", "false"},

                // Statistics
                //--------------------------
                // disable transmit usage data
                {"_statistics_transmitusagedata", "false"},
            };

            // Dictionary enumeration order is not guaranteed, so the array order should not be
            // relied on. Look settings up by key instead. Fourteen entries give fourteen pairs.
            return defaults.ToArray();
        }

        public BrandableFeature[] GetAvailableFeatures()
        {
            return null;
        }

        public BrandableFeature[] GetUnavailableFeatures()
        {
            return null;
        }
    }
}
