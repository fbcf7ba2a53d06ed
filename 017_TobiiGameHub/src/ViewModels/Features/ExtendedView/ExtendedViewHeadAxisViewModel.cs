/*
 * Binds one head axis's Extended View tuning to a view as plain properties without keeping its own
 * copy. Each getter reads through the injected settings getter, and each setter passes a record
 * `with` transform to the injected updater so that only one field changes. The head roll switch is
 * the exception: it lives on the feature's own settings, not the per-axis ones. After a change,
 * each setter raises notifications for the property and for any text or flag computed from it.
 * Reset writes defaults to both stores and then refreshes every binding.
 */
using Caliburn.Micro;

using System;

using Tobii.GameHub.CustomControls.Components;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.ViewModels.Features.ExtendedView
{
    /// <summary>
    /// Derives from Caliburn.Micro's Screen, which supplies the NotifyOfPropertyChange and Refresh
    /// calls used below.
    /// </summary>
    public class ExtendedViewHeadAxisViewModel : Screen
    {
        /// <summary>
        /// Holds the head roll flag and, through its Configuration, the default for that flag, kept
        /// apart from the per-axis settings.
        /// </summary>
        private readonly ExtendedViewFeature _feature;
        private readonly ExtendedViewHeadAxisTooltips _tooltips;
        /// <summary>
        /// Read only by Reset, which puts this whole value in place of the current per-axis
        /// settings.
        /// </summary>
        private readonly ExtendedViewHeadAxisSettings _defaultSettings;
        /// <summary>
        /// Called on every read and on every setter comparison, so each getter reflects whatever
        /// the settings source holds at that moment.
        /// </summary>
        private readonly Func<ExtendedViewHeadAxisSettings> _getSettings;
        /// <summary>
        /// Takes a function from current to new settings rather than a value, so each setter only
        /// states the one field it changes.
        /// </summary>
        private readonly Action<Func<ExtendedViewHeadAxisSettings, ExtendedViewHeadAxisSettings>> _updateSettings;

        public ExtendedViewHeadAxisViewModel(
            string limitLabel,
            FloatRange limitRange,
            HeadView limitHeadView,
            ExtendedViewHeadAxisTooltips tooltips,
            ExtendedViewHeadAxisSettings defaultSettings,
            Func<ExtendedViewHeadAxisSettings> getSettings,
            Action<Func<ExtendedViewHeadAxisSettings, ExtendedViewHeadAxisSettings>> updateSettings,
            ExtendedViewFeature feature,
            bool showHeadRollToggle = false)
        {
            _feature = feature;
            _tooltips = tooltips;
            _defaultSettings = defaultSettings;
            _getSettings = getSettings;
            _updateSettings = updateSettings;

            // These four values are fixed at construction, have no setters and never raise change
            // notifications.
            LimitLabel = limitLabel;
            LimitRange = limitRange;
            LimitHeadView = limitHeadView;
            ShowHeadRollToggle = showHeadRollToggle;
        }

        public string LimitLabel { get; }

        public FloatRange LimitRange { get; }

        public HeadView LimitHeadView { get; }

        public bool ShowHeadRollToggle { get; }

        public bool EnableHeadRoll
        {
            // Reads the feature's settings, not _getSettings, so this flag is not part of the
            // per-axis settings.
            get => _feature.Settings.IsHeadRollEnabled;
            set
            {
                // Skipping equal values avoids a redundant settings update and notifications when
                // a binding writes back the value it just read.
                if (value != _feature.Settings.IsHeadRollEnabled)
                {
                    _feature.UpdateSettings(s => s with
                    {
                        IsHeadRollEnabled = value,
                    });

                    NotifyOfPropertyChange(nameof(EnableHeadRoll));
                    // IsEnabled is computed from EnableHeadRoll, so it has to be announced as
                    // well, or controls bound to it would keep their old enabled state.
                    NotifyOfPropertyChange(nameof(IsEnabled));
                }
            }
        }

        /// <summary>
        /// With the toggle hidden this is true whatever the head roll flag says; with the toggle
        /// shown and head roll off it is false, and with head roll on it is true.
        /// </summary>
        public bool IsEnabled => !ShowHeadRollToggle || EnableHeadRoll;

        public bool IsLimitMirrored
        {
            get => _getSettings().IsLimitMirrored;
            set
            {
                // The mirror flag is only stored here; nothing in this class copies one side's
                // values to the other side.
                if (value != _getSettings().IsLimitMirrored)
                {
                    _updateSettings(s => s with { IsLimitMirrored = value });
                    NotifyOfPropertyChange(() => IsLimitMirrored);
                }
            }
        }

        public float NegativeLimit
        {
            get => _getSettings().NegativeLimit;
            set
            {
                // Floats are compared exactly, so a slider value that differs from the stored one
                // only in a low digit still counts as a change.
                if (value != _getSettings().NegativeLimit)
                {
                    _updateSettings(s => s with { NegativeLimit = value });
                    NotifyOfPropertyChange(() => NegativeLimit);
                    // The tooltip text is computed from NegativeLimit, so it is announced together
                    // with it.
                    NotifyOfPropertyChange(() => NegativeLimitTooltip);
                }
            }
        }

        /// <summary>
        /// The value is rounded to two decimals before it goes into the template, so 0.125 shows as
        /// 0.13; "F2" follows the current culture, which may use a comma as the decimal separator.
        /// </summary>
        public string NegativeLimitTooltip
            => string.Format(_tooltips.NegativeLimitTemplate, NegativeLimit.ToString("F2"));

        public float PositiveLimit
        {
            get => _getSettings().PositiveLimit;
            set
            {
                if (value != _getSettings().PositiveLimit)
                {
                    _updateSettings(s => s with { PositiveLimit = value });
                    NotifyOfPropertyChange(() => PositiveLimit);
                    NotifyOfPropertyChange(() => PositiveLimitTooltip);
                }
            }
        }

        public string PositiveLimitTooltip
            => string.Format(_tooltips.PositiveLimitTemplate, PositiveLimit.ToString("F2"));

        /// <summary>
        /// Like the limit flag, this is a stored switch with no effect on the two sensitivity
        /// values in this class.
        /// </summary>
        public bool IsSensitivityMirrored
        {
            get => _getSettings().IsSensitivityMirrored;
            set
            {
                if (value != _getSettings().IsSensitivityMirrored)
                {
                    _updateSettings(s => s with { IsSensitivityMirrored = value });
                    NotifyOfPropertyChange(() => IsSensitivityMirrored);
                }
            }
        }

        public float NegativeSensitivity
        {
            get => _getSettings().NegativeSensitivity;
            set
            {
                // Same exact-equality check as the limits: an unchanged value causes no update and
                // no notification.
                if (value != _getSettings().NegativeSensitivity)
                {
                    _updateSettings(s => s with { NegativeSensitivity = value });
                    NotifyOfPropertyChange(() => NegativeSensitivity);
                    NotifyOfPropertyChange(() => NegativeSensitivityTooltip);
                }
            }
        }

        public string NegativeSensitivityTooltip
            => string.Format(_tooltips.NegativeSensitivityTemplate, NegativeSensitivity.ToString("F2"));

        public float PositiveSensitivity
        {
            get => _getSettings().PositiveSensitivity;
            set
            {
                if (value != _getSettings().PositiveSensitivity)
                {
                    _updateSettings(s => s with { PositiveSensitivity = value });
                    NotifyOfPropertyChange(() => PositiveSensitivity);
                    NotifyOfPropertyChange(() => PositiveSensitivityTooltip);
                }
            }
        }

        public string PositiveSensitivityTooltip
            => string.Format(_tooltips.PositiveSensitivityTemplate, PositiveSensitivity.ToString("F2"));

        /// <summary>
        /// Stored like the other mirror flags; the six curve values below keep their own fields for
        /// each side.
        /// </summary>
        public bool IsCurveMirrored
        {
            get => _getSettings().IsCurveMirrored;
            set
            {
                if (value != _getSettings().IsCurveMirrored)
                {
                    _updateSettings(s => s with { IsCurveMirrored = value });
                    NotifyOfPropertyChange(() => IsCurveMirrored);
                }
            }
        }

        public float NegativeCurveStrength
        {
            get => _getSettings().NegativeCurveStrength;
            set
            {
                // Each curve setter announces its value and its tooltip, because the tooltip
                // getter reads the value again through _getSettings.
                if (value != _getSettings().NegativeCurveStrength)
                {
                    _updateSettings(s => s with { NegativeCurveStrength = value });
                    NotifyOfPropertyChange(() => NegativeCurveStrength);
                    NotifyOfPropertyChange(() => NegativeCurveStrengthTooltip);
                }
            }
        }

        public string NegativeCurveStrengthTooltip
            => string.Format(_tooltips.NegativeCurveStrengthTemplate, NegativeCurveStrength.ToString("F2"));

        public float NegativeCurveMidPoint
        {
            get => _getSettings().NegativeCurveMidPoint;
            set
            {
                if (value != _getSettings().NegativeCurveMidPoint)
                {
                    _updateSettings(s => s with { NegativeCurveMidPoint = value });
                    NotifyOfPropertyChange(() => NegativeCurveMidPoint);
                    NotifyOfPropertyChange(() => NegativeCurveMidPointTooltip);
                }
            }
        }

        public string NegativeCurveMidPointTooltip
            => string.Format(_tooltips.NegativeCurveMidPointTemplate, NegativeCurveMidPoint.ToString("F2"));

        /// <summary>
        /// The dead zone follows the same read-through and notify pattern as strength and midpoint.
        /// </summary>
        public float NegativeCurveDeadZone
        {
            get => _getSettings().NegativeCurveDeadZone;
            set
            {
                if (value != _getSettings().NegativeCurveDeadZone)
                {
                    _updateSettings(s => s with { NegativeCurveDeadZone = value });
                    NotifyOfPropertyChange(() => NegativeCurveDeadZone);
                    NotifyOfPropertyChange(() => NegativeCurveDeadZoneTooltip);
                }
            }
        }

        public string NegativeCurveDeadZoneTooltip
            => string.Format(_tooltips.NegativeCurveDeadZoneTemplate, NegativeCurveDeadZone.ToString("F2"));

        public float PositiveCurveStrength
        {
            get => _getSettings().PositiveCurveStrength;
            set
            {
                if (value != _getSettings().PositiveCurveStrength)
                {
                    _updateSettings(s => s with { PositiveCurveStrength = value });
                    NotifyOfPropertyChange(() => PositiveCurveStrength);
                    NotifyOfPropertyChange(() => PositiveCurveStrengthTooltip);
                }
            }
        }

        public string PositiveCurveStrengthTooltip
            => string.Format(_tooltips.PositiveCurveStrengthTemplate, PositiveCurveStrength.ToString("F2"));

        public float PositiveCurveMidPoint
        {
            get => _getSettings().PositiveCurveMidPoint;
            set
            {
                if (value != _getSettings().PositiveCurveMidPoint)
                {
                    _updateSettings(s => s with { PositiveCurveMidPoint = value });
                    NotifyOfPropertyChange(() => PositiveCurveMidPoint);
                    NotifyOfPropertyChange(() => PositiveCurveMidPointTooltip);
                }
            }
        }

        public string PositiveCurveMidPointTooltip
            => string.Format(_tooltips.PositiveCurveMidPointTemplate, PositiveCurveMidPoint.ToString("F2"));

        /// <summary>
        /// The last curve value; its tooltip, like every tooltip here, is recomputed on each read
        /// rather than cached.
        /// </summary>
        public float PositiveCurveDeadZone
        {
            get => _getSettings().PositiveCurveDeadZone;
            set
            {
                if (value != _getSettings().PositiveCurveDeadZone)
                {
                    _updateSettings(s => s with { PositiveCurveDeadZone = value });
                    NotifyOfPropertyChange(() => PositiveCurveDeadZone);
                    NotifyOfPropertyChange(() => PositiveCurveDeadZoneTooltip);
                }
            }
        }

        public string PositiveCurveDeadZoneTooltip
            => string.Format(_tooltips.PositiveCurveDeadZoneTemplate, PositiveCurveDeadZone.ToString("F2"));

        /// <summary>
        /// Reset bypasses the property setters, so none of their notifications fire; the closing
        /// Refresh makes every binding re-read instead, including the tooltips and IsEnabled.
        /// </summary>
        public void Reset()
        {
            // The discard parameter ignores the current per-axis settings, and the whole default
            // record takes their place.
            _updateSettings(_ => _defaultSettings);
            // Head roll is restored from the feature configuration's defaults, not from
            // _defaultSettings, because the flag is kept in the feature's settings.
            _feature.UpdateSettings(s => s with { IsHeadRollEnabled = _feature.Configuration.DefaultSettings.IsHeadRollEnabled });
            Refresh();
        }
    }
}
