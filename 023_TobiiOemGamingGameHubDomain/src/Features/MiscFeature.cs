/*
 * Wraps four values from the Misc entry of the shared plugin settings, a click time and three
 * on/off flags, as one feature that has no switch of its own. The factory calls Add for each value
 * name it meets, building the list of settings to show. Each setter copies the entry, changes one
 * member, writes it back and raises Committed, and the values are exported to and restored from a
 * name-keyed dictionary.
 */
using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class MiscFeature : UnityFeatureBase
    {
        /// <summary>
        /// Names of Misc values to show, in the order Add received them; a repeated name appears
        /// more than once.
        /// </summary>
        private readonly IList<string> _visibleProperties;

        public MiscFeature(GamePluginSettings settings) : base("Misc", settings)
        {
            _visibleProperties = new List<string>();
        }

        public override event Action Committed;

        /// <summary>
        /// Narrowed to float on write, so the double read back may differ slightly from the one
        /// set.
        /// </summary>
        public double ClickTime
        {
            get { return Settings.Misc.ClickTime; }
            set
            {
                var misc = Settings.Misc;
                misc.ClickTime = (float) value;
                Settings.Misc = misc;
                Committed?.Invoke();
            }
        }

        public bool CrosshairEnabled
        {
            get { return Settings.Misc.CrosshairEnabled; }
            // Committed is raised even when the new value equals the current one.
            set
            {
                var misc = Settings.Misc;
                misc.CrosshairEnabled = value;
                Settings.Misc = misc;
                Committed?.Invoke();
            }
        }

        public bool GazeAwareEnabled
        {
            get { return Settings.Misc.GazeAwareEnabled; }
            set
            {
                var misc = Settings.Misc;
                misc.GazeAwareEnabled = value;
                Settings.Misc = misc;
                Committed?.Invoke();
            }
        }

        public bool LockOnTargetEnabled
        {
            get { return Settings.Misc.LockOnTargetEnabled; }
            set
            {
                var misc = Settings.Misc;
                misc.LockOnTargetEnabled = value;
                Settings.Misc = misc;
                Committed?.Invoke();
            }
        }

        public IEnumerable<string> VisibleSettings => _visibleProperties;

        /// <summary>
        /// The feature always counts as on, and Enable and Disable do nothing, so the flags change
        /// only through their own properties.
        /// </summary>
        public override bool IsEnabled => true;

        public override void Enable()
        {
        }

        public override void Disable()
        {
        }

        /// <summary>
        /// Only records visibility and writes nothing to the settings, unlike the keyboard
        /// feature's Add. Names other than the four Misc members are ignored.
        /// </summary>
        public void Add(string id)
        {
            switch (id)
            {
                case nameof(Settings.Misc.ClickTime):
                case nameof(Settings.Misc.CrosshairEnabled):
                case nameof(Settings.Misc.GazeAwareEnabled):
                case nameof(Settings.Misc.LockOnTargetEnabled):
                    _visibleProperties.Add(id);
                    break;
            }
        }

        /// <summary>
        /// Keys match the ones UpdateFeatureSettings reads, and GazeAwareEnabled is always
        /// exported.
        /// </summary>
        public override Dictionary<string, object> FeatureSettingsAsDictionary()
        {
            return new Dictionary<string, object>
            {
                ["ClickTime"] = ClickTime,
                ["CrosshairEnabled"] = CrosshairEnabled,
                ["GazeAwareEnabled"] = GazeAwareEnabled,
                ["LockOnTargetEnabled"] = LockOnTargetEnabled,
            };
        }

        public override void UpdateFeatureSettings(Dictionary<string, object> settings)
        {
            // ClickTime, CrosshairEnabled and LockOnTargetEnabled are required, holding a boxed
            // double for ClickTime and boxed bools for the others, and each assignment raises
            // Committed. GazeAwareEnabled is missing from files saved before it was exported.
            ClickTime = (double)settings["ClickTime"];
            CrosshairEnabled = (bool)settings["CrosshairEnabled"];
            // When the key is absent, the current value stays and no Committed is raised for it.
            if (settings.TryGetValue("GazeAwareEnabled", out var gazeAwareEnabled))
                GazeAwareEnabled = (bool)gazeAwareEnabled;
            LockOnTargetEnabled = (bool)settings["LockOnTargetEnabled"];
        }
    }
}
