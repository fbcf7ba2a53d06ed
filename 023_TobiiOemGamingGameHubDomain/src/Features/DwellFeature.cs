/*
 * Wraps the Dwell entry of the shared plugin settings as a feature with an on/off switch and two
 * numeric values, Delay and Time. Every write copies the entry out, changes one member, assigns it
 * back and raises Committed. The two values round-trip through a name-keyed dictionary.
 */
using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class DwellFeature : UnityFeatureBase
    {
        public DwellFeature(GamePluginSettings settings) : base("Dwell", settings)
        {
        }

        public override event Action Committed;

        public override bool IsEnabled => Settings.Dwell.Enabled;

        /// <summary>
        /// Stored as float, so a set value comes back rounded: setting 0.1 reads back as about
        /// 0.10000000149.
        /// </summary>
        public double Delay
        {
            get { return Settings.Dwell.Delay; }
            set
            {
                var dwell = Settings.Dwell;
                dwell.Delay = (float) value;
                Settings.Dwell = dwell;
                Committed?.Invoke();
            }
        }

        public double Time
        {
            get { return Settings.Dwell.Time; }
            set
            {
                var dwell = Settings.Dwell;
                dwell.Time = (float) value;
                Settings.Dwell = dwell;
                Committed?.Invoke();
            }
        }

        /// <summary>
        /// Only the Enabled member changes; Delay and Time keep their values.
        /// </summary>
        public override void Enable()
        {
            var dwell = Settings.Dwell;
            dwell.Enabled = true;
            Settings.Dwell = dwell;
            Committed?.Invoke();
        }

        public override void Disable()
        {
            var dwell = Settings.Dwell;
            dwell.Enabled = false;
            Settings.Dwell = dwell;
            Committed?.Invoke();
        }

        public override Dictionary<string, object> FeatureSettingsAsDictionary()
        {
            return new Dictionary<string, object>
            {
                ["Delay"] = Delay,
                ["Time"] = Time
            };
        }

        public override void UpdateFeatureSettings(Dictionary<string, object> settings)
        {
            // Both keys must be present and hold boxed doubles, or this throws. Each assignment
            // raises Committed, so listeners see two events.
            Delay = (double)settings["Delay"];
            Time = (double)settings["Time"];
        }
    }
}
