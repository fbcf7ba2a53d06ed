/*
 * Wraps the ExtendedView entry of the shared plugin settings as a feature: an Enabled switch plus
 * three tuning values for gaze and head view. Each setter, and Enable and Disable, copy the entry,
 * change one member, write it back and raise Committed. The three values are exported to and
 * restored from a dictionary keyed by property name.
 */
using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class ExtendedViewFeature : UnityFeatureBase
    {
        public ExtendedViewFeature(GamePluginSettings settings) : base("Extended view", settings)
        {
        }

        public override event Action Committed;

        /// <summary>
        /// Values are narrowed to float on write, so reads return the float-rounded value, not the
        /// double that was set.
        /// </summary>
        public double GazeViewResponsiveness
        {
            get { return Settings.ExtendedView.GazeViewResponsiveness; }
            set
            {
                // The whole entry is written back after the change so the shared settings receive
                // it; listeners are notified only after that.
                var extendedView = Settings.ExtendedView;
                extendedView.GazeViewResponsiveness = (float) value;
                Settings.ExtendedView = extendedView;
                Committed?.Invoke();
            }
        }

        public double GazeViewMinimumExtensionAngleDegrees
        {
            get { return Settings.ExtendedView.GazeViewMinimumExtensionAngleDegrees; }
            set
            {
                var extendedView = Settings.ExtendedView;
                extendedView.GazeViewMinimumExtensionAngleDegrees = (float) value;
                Settings.ExtendedView = extendedView;
                Committed?.Invoke();
            }
        }

        public double HeadViewSensitivityScale
        {
            get { return Settings.ExtendedView.HeadViewSensitivityScale; }
            set
            {
                var extendedView = Settings.ExtendedView;
                extendedView.HeadViewSensitivityScale = (float) value;
                Settings.ExtendedView = extendedView;
                Committed?.Invoke();
            }
        }

        /// <summary>
        /// Read straight from the shared settings, so changes made through other holders of the
        /// same settings object show up here.
        /// </summary>
        public override bool IsEnabled => Settings.ExtendedView.Enabled;

        public override void Enable()
        {
            var extendedView = Settings.ExtendedView;
            extendedView.Enabled = true;
            Settings.ExtendedView = extendedView;
            Committed?.Invoke();
        }

        public override void Disable()
        {
            var extendedView = Settings.ExtendedView;
            extendedView.Enabled = false;
            Settings.ExtendedView = extendedView;
            Committed?.Invoke();
        }

        /// <summary>
        /// Keys match the ones UpdateFeatureSettings reads; the enabled state is not included.
        /// </summary>
        public override Dictionary<string, object> FeatureSettingsAsDictionary()
        {
            return new Dictionary<string, object>
            {
                ["GazeViewResponsiveness"] = GazeViewResponsiveness,
                ["GazeViewMinimumExtensionAngleDegrees"] = GazeViewMinimumExtensionAngleDegrees,
                ["HeadViewSensitivityScale"] = HeadViewSensitivityScale,
            };
        }

        /// <summary>
        /// All three keys are required and must hold boxed doubles. A missing key or another boxed
        /// type throws before the later values are applied, and each successful assignment raises
        /// Committed.
        /// </summary>
        public override void UpdateFeatureSettings(Dictionary<string, object> settings)
        {
            GazeViewResponsiveness = (double)settings["GazeViewResponsiveness"];
            GazeViewMinimumExtensionAngleDegrees = (double)settings["GazeViewMinimumExtensionAngleDegrees"];
            HeadViewSensitivityScale = (double)settings["HeadViewSensitivityScale"];
        }
    }
}
