/*
 * A center-at-gaze feature that keeps its enabled flag and its center hotkey in the CenterAtGaze
 * block of the plugin settings. The hotkey is stored there as a Unity key code. Each change copies
 * the block, edits the copy, assigns it back and then raises Committed.
 */
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;
using UnityEngine;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class UnityCenterAtGazeFeature : UnityFeatureBase
    {
        private readonly ILogger _logger;
        private readonly HotkeySettingsConverter _converter;

        public UnityCenterAtGazeFeature(GamePluginSettings settings, ILogger logger, int defaultKey = -1)
            : base(FeatureId.UnityCenterAtGaze.Value, settings)
        {
            _logger = logger;
            // Any value above -1, including 0, overwrites the stored key. The default of -1 keeps
            // whatever the settings already hold. No Committed event is raised here.
            if (defaultKey > -1)
            {
                var centerAtGazeSettings = this.Settings.CenterAtGaze;
                centerAtGazeSettings.CenterKey = defaultKey;
                this.Settings.CenterAtGaze = centerAtGazeSettings;
            }
            _converter = new HotkeySettingsConverter();
        }


        public override bool IsEnabled => this.Settings.CenterAtGaze.Enabled;

        public HotkeySettings Center
        {
            // A key code that the converter turns into null comes back as an unassigned hotkey, so
            // this getter never returns null.
            get => _converter.FromUntiyKeyCode(this.Settings.CenterAtGaze.CenterKey) ?? new UnassignedHotkeySettings();
            set
            {
                var centerAtGazeSettings = this.Settings.CenterAtGaze;
                // Through ToUnityKeyCode, a null value is stored as -1 and an unassigned hotkey is
                // stored as 0.
                centerAtGazeSettings.CenterKey = value.ToUnityKeyCode();
                this.Settings.CenterAtGaze = centerAtGazeSettings;

                this.OnCommitted();
            }
        }

        public override void Enable()
        {
            var centerAtGazeSettings = this.Settings.CenterAtGaze;
            centerAtGazeSettings.Enabled = true;
            this.Settings.CenterAtGaze = centerAtGazeSettings;

            this.OnCommitted();
        }

        public override void Disable()
        {
            var centerAtGazeSettings = this.Settings.CenterAtGaze;
            centerAtGazeSettings.Enabled = false;
            this.Settings.CenterAtGaze = centerAtGazeSettings;

            this.OnCommitted();
        }
    }
}
