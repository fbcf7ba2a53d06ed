using System.Diagnostics;
using System.IO;
using System.Linq;
using NUnit.Framework;

namespace Tobii.EyeX.Branding.Tests
{
    [TestFixture]
    public class BrandingHostTests
    {
        /// <summary>
        /// Ends in "|", so each setting built with it closes its own expected line. The last one
        /// also ends the SettingDefaults block before the features line.
        /// </summary>
        private const string Off = " = false|";

        // Each branding as the host reads it: its name, setting defaults and features ("|" parts lines; item order is not compared).
        [TestCase("Tobii.EyeX.Branding.Briririo.Generic",
            "Branding: Tobii.EyeX.Branding.Briririo.Generic.BriririoBranding|SettingDefaults: null|AvailableFeatures: null|UnavailableFeatures: null")]
        [TestCase("Tobii.EyeX.Branding.Moonshot.Generic",
            "Branding: Tobii.EyeX.Branding.Moonshot.Generic.MoonshotBranding|SettingDefaults: null|AvailableModulesAndFeatures (4):" +
            "|  Tobii.EyeX.Interaction.Settings.Configuration.Presence.PresenceSettings|  Tobii.EyeX.Interaction.Settings.Configuration.Presence.TurnOffDisplaySettings" +
            "|  Tobii.EyeX.Interaction.Settings.Configuration.Presence.SuspendWorkstationSettings|  Tobii.EyeX.Interaction.Settings.Configuration.Moonshot.MoonshotSettings" +
            "|ConstraintsForModulesAndFeatures: null")]
        [TestCase("Tobii.EyeX.Branding.Tobii.MivaLio",
            "Branding: Tobii.EyeX.Branding.Tobii.MivaLio.TobiiMivaLioBranding|SettingDefaults (15):" +
            "|  _presence_dimscreen_enabled" + Off + "  _presence_turnoffdisplay_enabled" + Off + "  _presence_suspendworkstation_enabled" + Off +
            "  _security_windowslock_enabled" + Off + "  _synatouchpad_touchclick_enabled" + Off + "  _synatouchpad_touchpadgazescroll_enabled" + Off +
            "  _synatouchpad_touchpadgazepinch_enabled" + Off + "  _ptptouchpad_warp_enabled" + Off + "  _ptptouchpad_scroll_enabled" + Off +
            "  _mouse_motionwarp_enabled" + Off + "  _windows_alttab_enabled" + Off + "  _windows_wintab_enabled" + Off +
            "  _windows_snapassist_enabled" + Off + "  _logs_transmitlogging" + Off + "  _statistics_transmitusagedata" + Off +
            "AvailableFeatures: null|UnavailableFeatures: null")]
        [TestCase("Tobii.EyeX.Branding.Tobii.Generic",
            "Branding: Tobii.EyeX.Branding.Tobii.Generic.TobiiBranding|SettingDefaults (0):|AvailableModulesAndFeatures (0):|ConstraintsForModulesAndFeatures (0):")]
        [TestCase("Tobii.EyeX.Branding.Tobii.Peltemex",
            "Branding: Tobii.EyeX.Branding.Tobii.Peltemex.TobiiPeltemexBranding|SettingDefaults (14):" +
            "|  _presence_dimscreen_enabled" + Off + "  _presence_turnoffdisplay_enabled" + Off +
            "  _security_windowslock_enabled" + Off + "  _synatouchpad_touchclick_enabled" + Off + "  _synatouchpad_touchpadgazescroll_enabled" + Off +
            "  _synatouchpad_touchpadgazepinch_enabled" + Off + "  _ptptouchpad_warp_enabled" + Off + "  _ptptouchpad_scroll_enabled" + Off +
            "  _mouse_motionwarp_enabled" + Off + "  _windows_alttab_enabled = true|  _windows_wintab_enabled = true|" +
            "  _windows_snapassist_enabled = true|  _logs_transmitlogging" + Off + "  _statistics_transmitusagedata" + Off +
            "AvailableFeatures: null|UnavailableFeatures: null")]
        [TestCase("Tobii.EyeX.Branding.Maverick.Generic",
            "Branding: Tobii.EyeX.Branding.Maverick.Generic.MaverickBranding|SettingDefaults: null" +
            "|AvailableFeatures (3):|  None|  SnapToWindowCenter|  SnapToControlCenter|UnavailableFeatures: null")]
        [TestCase("Tobii.EyeX.Branding.Tobii.AllFeatures",
            "Branding: Tobii.EyeX.Branding.Tobii.AllFeatures.TobiiAllFeaturesBranding|SettingDefaults: null" +
            "|AvailableFeatures (3):|  None|  SnapToWindowCenter|  SnapToControlCenter|UnavailableFeatures: null")]
        public void HostReadsBranding(string assemblyName, string expected)
        {
            var directory = TestContext.CurrentContext.TestDirectory;
            // Matches on the file name without extension. Single throws when the list names the
            // assembly zero times or more than once, so the list must hold each plug-in exactly
            // once.
            var plugin = File.ReadAllLines(Path.Combine(directory, "branding-plugins.txt")).Single(p => Path.GetFileNameWithoutExtension(p) == assemblyName);
            // Both paths are quoted so that a directory with spaces stays one argument to mono and
            // to the host.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(directory, "BrandingHost.exe") + "\" \"" + plugin + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };

            using (var host = Process.Start(start))
            {
                // Stdout is read to its end before WaitForExit. A host that fills the pipe buffer
                // would otherwise block forever while this waits for it to exit.
                var output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();

                Assert.That(host.ExitCode, Is.EqualTo(0));
                // Splitting on '\n' alone and trimming '\r' lets both line endings compare the
                // same. Empty entries are dropped, so a trailing newline adds no line.
                // EquivalentTo ignores order but still counts each line.
                Assert.That(output.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')),
                    Is.EquivalentTo(expected.Split('|')));
            }
        }
    }
}
