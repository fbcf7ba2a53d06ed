/*
 * Connects the WPF settings screen to one InfiniteScreenHidSettings object. Getters read from that
 * object, and setters write to it and then raise Caliburn.Micro change notifications so bound
 * controls re-read their values. Gaze view yaw and pitch ranges are stored as fractions of a full
 * circle and shown in degrees, with yaw shown negated. The mirror-lock flags make the angle
 * setters keep each range symmetric around zero. Two sensitivity gradient view models come from
 * the injected factory, and their notifications are re-raised here. Binding a hotkey takes two
 * steps: a bind method marks the pending slot and pauses the UI, then the spawner's event stores
 * the captured key, resumes the UI and clears the highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Input.Hotkeys;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Properties;
using HidMapperSettings = Tobii.Oem.Gaming.GameHub.Domain.InfiniteScreenHidSettings;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    /// <summary>
    /// Screen supplies NotifyOfPropertyChange. Setters below often announce neighbouring properties
    /// as well as their own, because one write can move a value shown elsewhere.
    /// </summary>
    public class HidMapperSettingsViewModel : Screen, ISettingsViewModel
    {
        /// <summary>
        /// Converts between stored fractions and degrees. A stored 0.25 shows as 90, and a slider
        /// value of 45 stores 0.125.
        /// </summary>
        private const double s_DegreesInACircle = 360d;

        /// <summary>
        /// The one settings object every property reads and writes. Many getters fall back to
        /// defaults when it is null, but several members use it without a check, so they need it to
        /// be non-null.
        /// </summary>
        private readonly HidMapperSettings _hidMapperSettings;
        private readonly IHotkeySpawner _hotkeySpawner;
        private readonly IUIPauser _uiPauser;
        /// <summary>
        /// Border brush for the enabled-hotkey bind button. It is white while that slot waits for a
        /// captured key and transparent otherwise.
        /// </summary>
        private SolidColorBrush _enabledBindKeyHighlightBorderBrush;
        /// <summary>
        /// The same highlight, for the center-view bind button.
        /// </summary>
        private SolidColorBrush _centerViewBindKeyHighlightBorderBrush;
        /// <summary>
        /// Chooses where the next captured hotkey goes: true for the center-view hotkey, false for
        /// the enabled hotkey. The bind methods set it before capture starts, and the spawner's
        /// handler reads it.
        /// </summary>
        private bool _capturingCenterViewHotkey;

        public HidMapperSettingsViewModel(HidMapperSettings hidMapperSettings, Func<SensitivityGradient, SensitivityGradientViewModel> sensitivityGradientViewModelFactory, IHotkeySpawner hotkeySpawner, IUIPauser uiPauser)
        {
            _hidMapperSettings = hidMapperSettings;

            // The child's PropertyChanged is re-raised under the same name, so bindings that go
            // through this view model see gradient changes.
            GazeViewSensitivityGradientViewModel=sensitivityGradientViewModelFactory(_hidMapperSettings.GazeViewSensitivityGradient);
            GazeViewSensitivityGradientViewModel.PropertyChanged += (sender, propertyChangedEventArgs) =>
            {
                NotifyOfPropertyChange(propertyChangedEventArgs.PropertyName);
            };

            HeadViewSensitivityGradientViewModel = sensitivityGradientViewModelFactory(_hidMapperSettings.HeadViewSensitivityGradient);
            HeadViewSensitivityGradientViewModel.PropertyChanged += (sender, propertyChangedEventArgs) =>
            {
                NotifyOfPropertyChange(propertyChangedEventArgs.PropertyName);
            };

            _hotkeySpawner = hotkeySpawner;
            // Each captured hotkey arrives through this handler, which is attached once here.
            _hotkeySpawner.NewHotkeySpawned += HotkeySpawnerNewHotkeySpawnedEventHandler;
            _uiPauser = uiPauser;

            // Both highlights start transparent, so neither bind button is marked until a capture
            // begins.
            _enabledBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.Transparent);
            _centerViewBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.Transparent);
        }

        #region GazeView

        public bool GazeViewModeVisibility
        {
            get
            {
                // The mode selector shows only when there is a real choice. {None, Direct} gives
                // true, while {Direct} or {None, None} give false.
                return (SupportedGazeViewModes.Count() > 1 && SupportedGazeViewModes.Any(supportedGazeViewMode => !supportedGazeViewMode.Equals(GazeViewMode.None)));
            }
        }

        public IEnumerable<GazeViewMode> SupportedGazeViewModes
        {
            // A missing settings object yields an empty sequence, so both visibility checks fall
            // back to false.
            get { return _hidMapperSettings?.SupportedGazeViewModes ?? Enumerable.Empty<GazeViewMode>(); }
        }

        public GazeViewMode SelectedGazeViewMode
        {
            get { return _hidMapperSettings?.GazeViewMode ?? GazeViewMode.None; }
            set
            {
                _hidMapperSettings.GazeViewMode = value;
                NotifyOfPropertyChange("SelectedGazeViewMode");
                // The help text and the angle-limit panel depend on the mode, so they are
                // announced along with it.
                NotifyOfPropertyChange("HotkeyCenterViewHelpText");
                NotifyOfPropertyChange("GazeViewAngleLimitVisibility");
                // Reassigning the mirror locks from their stored flags re-runs their setters.
                // Those setters re-symmetrize the ranges when the new mode is Multiview or a lock
                // is set, and they raise their own notifications. A null stored flag is written
                // back as false.
                GazeViewYawMirrorLock = _hidMapperSettings?.GazeViewYawMirrorLock ?? false;
                GazeViewPitchMirrorLock = _hidMapperSettings?.GazeViewPitchMirrorLock ?? false;
            }
        }

        public SensitivityGradientViewModel GazeViewSensitivityGradientViewModel { get; }

        public double GazeTrackingSmoothingFactor
        {
            // Stored as a fraction and shown as a percentage: a stored 0.3 shows 30, and a slider
            // value of 45 stores 0.45.
            get { return _hidMapperSettings.GazeTrackingSmoothingFactor * 100; }
            set
            {
                _hidMapperSettings.GazeTrackingSmoothingFactor = value * 0.01;
                NotifyOfPropertyChange("GazeTrackingSmoothingFactor");
            }
        }

        /// <summary>
        /// Resets the stored gaze sensitivity values, then refreshes the gradient view model and
        /// the smoothing percentage so bound controls show the reset values.
        /// </summary>
        public void ResetGazeViewSensitivitySettingsToDefault()
        {
            _hidMapperSettings.ResetGazeViewSensitivitySettingsToDefault();
            GazeViewSensitivityGradientViewModel.Refresh();
            NotifyOfPropertyChange("GazeTrackingSmoothingFactor");
        }

        public bool GazeViewAngleLimitVisibility
        {
            get
            {
                // Angle limits apply only to Immersive and Multiview. None and Direct hide them.
                return SelectedGazeViewMode == GazeViewMode.Immersive || SelectedGazeViewMode == GazeViewMode.Multiview;
            }
        }

        public double GazeViewYawAngleMinimum
        {
            // Slider bound in degrees, taken from the stored limit fraction. It is not negated,
            // unlike the left and right values, and it is 0 when the settings or limits are
            // missing.
            get { return _hidMapperSettings?.GazeViewYawRangeLimits?.Minimum * s_DegreesInACircle ?? 0; }
        }

        public double GazeViewYawAngleMaximum
        {
            get { return _hidMapperSettings?.GazeViewYawRangeLimits?.Maximum * s_DegreesInACircle ?? 0; }
        }

        public double GazeViewYawAngleLeft
        {
            // The left angle is the stored yaw Minimum, negated and in degrees. For example,
            // Minimum -0.1 shows as 36.
            get { return -(_hidMapperSettings?.GazeViewYawRange?.Minimum * s_DegreesInACircle ?? 0); }
            set
            {
                if (_hidMapperSettings.IsNotNull() && _hidMapperSettings.GazeViewYawRange.IsNotNull())
                {
                    // Reverses the display mapping: 36 degrees becomes -0.1 stored.
                    var steerVal = value * -1 / s_DegreesInACircle;

                    // With the lock set, the left angle also drives the right one, keeping the
                    // range symmetric. Only the stored flag is checked here, not the Multiview
                    // mode.
                    if (_hidMapperSettings.GazeViewYawMirrorLock ?? false)
                    {
                        // Example: a value of 30 gives steerVal of about -0.083. Maximum becomes
                        // 0.083, and the fall-through below sets Minimum to -0.083.
                        if (steerVal < 0d)
                        {
                            _hidMapperSettings.GazeViewYawRange.Maximum = -steerVal; //switch right angle over to left angle
                            NotifyOfPropertyChange("GazeViewYawAngleRight");
                        }
                        else
                        {
                            // A left angle at or below zero cannot be mirrored. The whole yaw
                            // range collapses to zero and the method returns before the shared
                            // Minimum write.
                            _hidMapperSettings.GazeViewYawRange.Minimum = 0d;
                            NotifyOfPropertyChange("GazeViewYawAngleLeft");
                            _hidMapperSettings.GazeViewYawRange.Maximum = 0d; //switch right angle over to left angle
                            NotifyOfPropertyChange("GazeViewYawAngleRight");

                            return;
                        }
                    }
                    else if(steerVal > _hidMapperSettings.GazeViewYawRange.Maximum)
                    {
                        _hidMapperSettings.GazeViewYawRange.Maximum = steerVal; //switch right angle over to left angle
                        NotifyOfPropertyChange("GazeViewYawAngleRight");
                    }

                    // Reached in the unlocked case and in the mirrored case with a positive left
                    // angle.
                    _hidMapperSettings.GazeViewYawRange.Minimum = steerVal;
                    NotifyOfPropertyChange("GazeViewYawAngleLeft");
                }
            }
        }

        public double GazeViewYawAngleRight
        {
            // The right angle is the stored Maximum, negated: Maximum 0.1 shows -36. The unary
            // minus applies to the nullable value before the fallback to 0.
            get { return -_hidMapperSettings?.GazeViewYawRange?.Maximum * s_DegreesInACircle ?? 0; }
            set
            {
                if (_hidMapperSettings.IsNotNull() && _hidMapperSettings.GazeViewYawRange.IsNotNull())
                {
                    // Example: a value of -36 gives steerVal 0.1.
                    var steerVal = -value / s_DegreesInACircle;

                    if (_hidMapperSettings.GazeViewYawMirrorLock ?? false)
                    {
                        // Mirrored: a positive steerVal sets Minimum to its negation. For example,
                        // 0.1 gives Minimum -0.1, and then Maximum 0.1 below.
                        if (steerVal > 0d)
                        {
                            _hidMapperSettings.GazeViewYawRange.Minimum = -steerVal; //switch right angle over to left angle
                            NotifyOfPropertyChange("GazeViewYawAngleLeft");
                        }
                        else
                        {
                            // A right angle at or above zero collapses both ends to zero and
                            // returns early.
                            _hidMapperSettings.GazeViewYawRange.Minimum = 0d;
                            NotifyOfPropertyChange("GazeViewYawAngleLeft");
                            _hidMapperSettings.GazeViewYawRange.Maximum = 0d; //switch right angle over to left angle
                            NotifyOfPropertyChange("GazeViewYawAngleRight");

                            return;
                        }
                    }
                    else if (steerVal < _hidMapperSettings.GazeViewYawRange.Minimum)
                    {
                        _hidMapperSettings.GazeViewYawRange.Minimum = steerVal; //switch right angle over to left angle
                        NotifyOfPropertyChange("GazeViewYawAngleLeft");
                    }

                    _hidMapperSettings.GazeViewYawRange.Maximum = steerVal;
                    NotifyOfPropertyChange("GazeViewYawAngleRight");
                }
            }
        }

        public double GazeViewPitchAngleMinimum
        {
            // Pitch slider bounds in degrees. Like all pitch values, they are not negated.
            get { return _hidMapperSettings?.GazeViewPitchRangeLimits?.Minimum * s_DegreesInACircle ?? 0; }
        }

        public double GazeViewPitchAngleMaximum
        {
            get { return _hidMapperSettings?.GazeViewPitchRangeLimits?.Maximum * s_DegreesInACircle ?? 0; }
        }

        public double GazeViewPitchAngleTop
        {
            // Top is the stored pitch Maximum times 360, so 0.05 shows 18.
            get { return _hidMapperSettings?.GazeViewPitchRange?.Maximum * s_DegreesInACircle ?? 0; }
            set
            {
                if (_hidMapperSettings.IsNotNull() && _hidMapperSettings.GazeViewPitchRange.IsNotNull())
                {
                    var pitchVal = value / s_DegreesInACircle;

                    if (_hidMapperSettings.GazeViewPitchMirrorLock ?? false)
                    {
                        // Mirrored: a top of 18 degrees gives pitchVal 0.05. Minimum becomes
                        // -0.05, and then Maximum becomes 0.05 below.
                        if (pitchVal > 0d)
                        {
                            _hidMapperSettings.GazeViewPitchRange.Minimum = -pitchVal; //switch top angle over to bottom angle
                            NotifyOfPropertyChange("GazeViewPitchAngleBottom");
                        }
                        else
                        {
                            // A top at or below zero collapses the pitch range to zero and returns
                            // early.
                            _hidMapperSettings.GazeViewPitchRange.Minimum = 0d;
                            NotifyOfPropertyChange("GazeViewPitchAngleBottom");
                            _hidMapperSettings.GazeViewPitchRange.Maximum = 0d; //switch top angle over to bottom angle
                            NotifyOfPropertyChange("GazeViewPitchAngleTop");

                            return;
                        }
                    }
                    else if (pitchVal < _hidMapperSettings.GazeViewPitchRange.Minimum)
                    {
                        _hidMapperSettings.GazeViewPitchRange.Minimum = pitchVal; //switch top angle over to bottom angle
                        NotifyOfPropertyChange("GazeViewPitchAngleBottom");
                    }

                    _hidMapperSettings.GazeViewPitchRange.Maximum = pitchVal;
                    NotifyOfPropertyChange("GazeViewPitchAngleTop");
                }
            }
        }

        public double GazeViewPitchAngleBottom
        {
            // Bottom is the stored pitch Minimum in degrees.
            get { return _hidMapperSettings?.GazeViewPitchRange?.Minimum * s_DegreesInACircle ?? 0; }
            set
            {
                if (_hidMapperSettings.IsNotNull() && _hidMapperSettings.GazeViewPitchRange.IsNotNull())
                {
                    var pitchVal = value / s_DegreesInACircle;
                        
                    if (_hidMapperSettings.GazeViewPitchMirrorLock ?? false)
                    {
                        // Mirrored: a bottom of -18 gives pitchVal -0.05. Maximum becomes 0.05 and
                        // Minimum becomes -0.05.
                        if (pitchVal < 0d)
                        {
                            _hidMapperSettings.GazeViewPitchRange.Maximum = -pitchVal; //switch bottom angle over to top angle
                            NotifyOfPropertyChange("GazeViewPitchAngleTop");
                        }
                        else
                        {
                            // A bottom at or above zero collapses the pitch range to zero and
                            // returns early.
                            _hidMapperSettings.GazeViewPitchRange.Minimum = 0d;
                            NotifyOfPropertyChange("GazeViewPitchAngleBottom");
                            _hidMapperSettings.GazeViewPitchRange.Maximum = 0d; //switch bottom angle over to top angle
                            NotifyOfPropertyChange("GazeViewPitchAngleTop");

                            return;
                        }
                    }
                    else if (pitchVal > _hidMapperSettings.GazeViewPitchRange.Maximum)
                    {
                        _hidMapperSettings.GazeViewPitchRange.Maximum = pitchVal; //switch bottom angle over to top angle
                        NotifyOfPropertyChange("GazeViewPitchAngleTop");
                    }

                    _hidMapperSettings.GazeViewPitchRange.Minimum = pitchVal;
                    NotifyOfPropertyChange("GazeViewPitchAngleBottom");
                }
            }
        }

        public bool GazeViewYawMirrorLock
        {
            // Reads as locked whenever Multiview is selected, whatever the stored flag holds.
            get { return IsSelectedGazeViewModeExtendedView || (_hidMapperSettings?.GazeViewYawMirrorLock ?? false); }
            set
            {
                // Nothing is stored or announced unless the settings, the range and the limits all
                // exist.
                if (_hidMapperSettings.IsNotNull() && _hidMapperSettings.GazeViewYawRange.IsNotNull() && _hidMapperSettings.GazeViewYawRangeLimits.IsNotNull())
                {
                    _hidMapperSettings.GazeViewYawMirrorLock = value;

                    // When the lock is in effect, the range is made symmetric using the larger of
                    // its two magnitudes.
                    if (IsSelectedGazeViewModeExtendedView || (_hidMapperSettings.GazeViewYawMirrorLock ?? false))
                    {
                        var maxYaw = _hidMapperSettings.GazeViewYawRange.Maximum;
                        var minYaw = _hidMapperSettings.GazeViewYawRange.Minimum;
                        // Example: Maximum 0.05 and Minimum -0.1 give 0.1 × 360 = 36 degrees.
                        var maxYawAbsDegrees = Math.Max(Math.Abs(maxYaw), Math.Abs(minYaw)) * s_DegreesInACircle;

                        // Setting the range through the angle setters lets them apply the
                        // mirroring or push rules. Right takes -36, bounded by Math.Max against
                        // the minimum limit in degrees, and then left takes 36, bounded by
                        // Math.Min against the maximum limit. This gives Minimum -0.1 and Maximum
                        // 0.1.
                        GazeViewYawAngleRight = Math.Max(-maxYawAbsDegrees, _hidMapperSettings.GazeViewYawRangeLimits.Minimum * s_DegreesInACircle); //switch right angle of right limit over to left angle
                        GazeViewYawAngleLeft = Math.Min(maxYawAbsDegrees, _hidMapperSettings.GazeViewYawRangeLimits.Maximum * s_DegreesInACircle); //switch left angle of left limit over to right angle
                    }

                    NotifyOfPropertyChange("GazeViewYawMirrorLock");
                }

            }
        }

        public bool GazeViewPitchMirrorLock
        {
            get { return IsSelectedGazeViewModeExtendedView || (_hidMapperSettings?.GazeViewPitchMirrorLock ?? false); }
            set
            {
                if (_hidMapperSettings.IsNotNull() && _hidMapperSettings.GazeViewPitchRange.IsNotNull() && _hidMapperSettings.GazeViewPitchRangeLimits.IsNotNull())
                {
                    _hidMapperSettings.GazeViewPitchMirrorLock = value;
                    
                    if (IsSelectedGazeViewModeExtendedView || (_hidMapperSettings.GazeViewPitchMirrorLock ?? false))
                    {
                        // The local names are swapped relative to the range ends, but only their
                        // magnitudes are used, so the result is the same.
                        var maxPitch = _hidMapperSettings.GazeViewPitchRange.Minimum;
                        var minPitch = _hidMapperSettings.GazeViewPitchRange.Maximum;
                        var maxPitchAbsDegrees = Math.Max(Math.Abs(maxPitch), Math.Abs(minPitch)) * s_DegreesInACircle;

                        // Bottom is set first and then top, each bounded by the pitch limits in
                        // degrees. For example, magnitudes 0.05 and 0.02 give a bottom of -18 and
                        // a top of 18 when the limits allow.
                        GazeViewPitchAngleBottom = Math.Max(-maxPitchAbsDegrees, _hidMapperSettings.GazeViewPitchRangeLimits.Minimum * s_DegreesInACircle);
                        GazeViewPitchAngleTop = Math.Min(maxPitchAbsDegrees, _hidMapperSettings.GazeViewPitchRangeLimits.Maximum * s_DegreesInACircle);
                    }

                    NotifyOfPropertyChange("GazeViewPitchMirrorLock");
                }

            }
        }

        

        public bool GazeViewYawPitchRangeSliderVisibility
        {
            // The range sliders show whenever a settings object exists.
            get { return  _hidMapperSettings.IsNotNull(); }
        }

        /// <summary>
        /// Forces yaw locked and pitch unlocked, and both flags are persisted. It then drives each
        /// side to its limit through the angle setters. With limit Minimum &lt;= Maximum, pitch
        /// ends up exactly at its limits, because the unlocked setters only push the opposite end
        /// outward.
        /// </summary>
        public void ResetGazeViewAngleLimitsSettingsToDefault()
        {
            if (_hidMapperSettings.IsNotNull())
            {
                GazeViewYawMirrorLock = true; //need to reset to right lock/ double slider before we can set again.
                GazeViewPitchMirrorLock = false; //need to reset to right lock/ double slider before we can set again.

                // Example: yaw limits of -0.25 to 0.25 give right -90, so the locked range becomes
                // ±0.25. Left 90 then mirrors to the same range, so the last assignment decides
                // the final yaw range.
                GazeViewYawAngleRight = -(_hidMapperSettings.GazeViewYawRangeLimits.Maximum * s_DegreesInACircle);
                GazeViewYawAngleLeft = -(_hidMapperSettings.GazeViewYawRangeLimits.Minimum * s_DegreesInACircle);
                GazeViewPitchAngleTop = _hidMapperSettings.GazeViewPitchRangeLimits.Maximum * s_DegreesInACircle;
                GazeViewPitchAngleBottom = _hidMapperSettings.GazeViewPitchRangeLimits.Minimum * s_DegreesInACircle;
            }
        }

        #endregion

        #region DeadZones

        public bool DeadZoneFeaturesVisibility
        {
            // True when at least one dead zone is configured. DeadZones is read without a null
            // check.
            get { return _hidMapperSettings.DeadZones.Any(); }
        }

        public double DeadZoneStopTime
        {
            // Passed through unscaled. Writes are dropped when there is no settings object.
            get { return _hidMapperSettings?.DeadZoneStopTime ?? 0.0; }

            set
            {
                if (_hidMapperSettings.IsNotNull())
                {
                    _hidMapperSettings.DeadZoneStopTime = value;
                    NotifyOfPropertyChange("DeadZoneStopTime");
                }
            }
        }

        /// <summary>
        /// Resets the stored dead-zone values, then re-announces the stop time so its control
        /// re-reads it.
        /// </summary>
        public void ResetDeadZoneSettingsToDefault()
        {
            _hidMapperSettings.ResetDeadZoneSettingsToDefault();
            NotifyOfPropertyChange("DeadZoneStopTime");
        }
        #endregion

        #region HeadView
        /// <summary>
        /// The head view panel follows the same rule as its mode selector.
        /// </summary>
        public bool HeadViewVisibility => HeadViewModeVisibility;

        public bool HeadViewModeVisibility
        {
            get
            {
                // Needs more than one supported gaze view mode, not head view mode, plus at least
                // one head view mode other than None.
                return (SupportedGazeViewModes.Count() > 1 && SupportedHeadViewModes.Any(supportedHeadViewMode => !supportedHeadViewMode.Equals(HeadViewMode.None)));
            }
        }

        public IEnumerable<HeadViewMode> SupportedHeadViewModes
        {
            get { return _hidMapperSettings?.SupportedHeadViewModes ?? Enumerable.Empty<HeadViewMode>(); }
        }

        public HeadViewMode SelectedHeadViewMode
        {
            get { return _hidMapperSettings?.HeadViewMode ?? HeadViewMode.None; }
            set
            {
                _hidMapperSettings.HeadViewMode = value;
                NotifyOfPropertyChange("SelectedHeadViewMode");
            }

        }

        public SensitivityGradientViewModel HeadViewSensitivityGradientViewModel { get; }

        public double HeadTrackingInputSmoothingFactor
        {
            // Scaled like the gaze smoothing: a stored 0.2 shows 20, and a value of 20 stores 0.2.
            get { return _hidMapperSettings.HeadTrackingSmoothingFactor * 100; }
            set
            {
                _hidMapperSettings.HeadTrackingSmoothingFactor = value * 0.01;
                NotifyOfPropertyChange("HeadTrackingInputSmoothingFactor");
            }
        }

        /// <summary>
        /// Resets the stored head sensitivity values, then refreshes the head gradient view model
        /// and the smoothing percentage.
        /// </summary>
        public void ResetHeadViewSensitivitySettingsToDefault()
        {
            _hidMapperSettings.ResetHeadViewSensitivitySettingsToDefault();
            HeadViewSensitivityGradientViewModel.Refresh();
            NotifyOfPropertyChange("HeadTrackingInputSmoothingFactor");
        }
        #endregion

        #region Global
        public EnableMode SelectedEnabledMode
        {
            get { return _hidMapperSettings.EnabledHotkeyMode; }
            set
            {
                _hidMapperSettings.EnabledHotkeyMode = value;

                NotifyOfPropertyChange("SelectedEnabledMode");
            }
        }

        /// <summary>
        /// The text comes from the hotkey settings' ToString. It is re-announced after a capture or
        /// an unassign.
        /// </summary>
        public string CenterViewHotkeyText => _hidMapperSettings.CenterViewHotkeySettings.ToString();

        public bool IsCenterViewOnDisableEnabled
        {
            get { return _hidMapperSettings.IsCenterViewOnDisableEnabled; }
            set
            {
                _hidMapperSettings.IsCenterViewOnDisableEnabled = value;
                NotifyOfPropertyChange("IsCenterViewOnDisableEnabled");
            }
        }

        public string HotkeyCenterViewHelpText
        {
            get
            {
                // Chooses help text by gaze view mode. Direct mode may use a translation for a
                // specific application.
                switch (SelectedGazeViewMode)
                {
                    case GazeViewMode.Direct:
                        var supportedFileConfigurationKeys = _hidMapperSettings.SupportedApplication;
                        if (supportedFileConfigurationKeys.IsNotNull())
                        {
                            // The key is the application value's string form with hyphens removed
                            // and upper-cased, followed by the suffix stored in the key-name
                            // resource. For example, a value that prints as "ab-c" gives "ABC"
                            // plus that suffix.
                            var key = supportedFileConfigurationKeys.ToString().Replace("-", "").ToUpperInvariant() + Resources.SupportedApplicationHotkeyCenterDirectViewHelpResourceKeyName;
                            var translation = Resources.ResourceManager.GetString(key, Resources.Culture);
                            // A missing key or an empty translation falls through to the generic
                            // Direct help.
                            if (translation.IsNotNullAndNotEmpty())
                            {
                                return translation;
                            }
                        }
                        return Resources.HotkeyCenterDirectViewHelp;


                    case GazeViewMode.None:
                    case GazeViewMode.Immersive:
                    case GazeViewMode.Multiview:
                        return Resources.HotkeyCenterViewHelp;

                    default:
                        // Any other mode shows no help.
                        return string.Empty;
                }
            }
        }

        public string EnabledHotkeyText => _hidMapperSettings.EnabledHotkeySettings.ToString();

        public SolidColorBrush EnabledBindKeyHighlightBorderBrush
        {
            get { return _enabledBindKeyHighlightBorderBrush; }
            set
            {
                _enabledBindKeyHighlightBorderBrush = value;
                NotifyOfPropertyChange("EnabledBindKeyHighlightBorderBrush");
            }
        }

        public SolidColorBrush CenterViewBindKeyHighlightBorderBrush
        {
            get { return _centerViewBindKeyHighlightBorderBrush; }
            set
            {
                _centerViewBindKeyHighlightBorderBrush = value;
                NotifyOfPropertyChange("CenterViewBindKeyHighlightBorderBrush");
            }
        }

        public void ActivateCapturingHotkey()
        {
            // Pauses the UI on the calling thread, then starts capture on a thread-pool thread
            // after a 100 ms sleep, so the caller returns at once. The capture ends in the
            // NewHotkeySpawned handler, which resumes the UI.
            _uiPauser.PauseAllUI();
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(100);
                _hotkeySpawner.StartCapturing();
            });
        }

        public void EnabledBindKey()
        {
            // The target flag and highlight are set before capture starts, so they are in place
            // before any hotkey can arrive.
            _capturingCenterViewHotkey = false;
            EnabledBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.White);

            ActivateCapturingHotkey();
        }

        public void EnabledBindKeyUnassign()
        {
            // Clears the enabled hotkey by storing an unassigned one. Only its text needs
            // re-announcing.
            _hidMapperSettings.EnabledHotkeySettings = new UnassignedHotkeySettings();
            NotifyOfPropertyChange("EnabledHotkeyText");
        }

        public void CenterViewBindKey()
        {
            // Marks the center-view slot as the target for the next captured key.
            _capturingCenterViewHotkey = true;
            CenterViewBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.White);

            ActivateCapturingHotkey();
        }

        public void CenterViewBindKeyUnassign()
        {
            // Clears the center-view hotkey the same way.
            _hidMapperSettings.CenterViewHotkeySettings = new UnassignedHotkeySettings();
            NotifyOfPropertyChange("CenterViewHotkeyText");
        }

        #endregion

        #region Private

        /// <summary>
        /// True only in Multiview, and false when there are no settings. It makes both mirror-lock
        /// getters report locked and both mirror-lock setters symmetrize.
        /// </summary>
        private bool IsSelectedGazeViewModeExtendedView { get { return _hidMapperSettings?.GazeViewMode.Equals(GazeViewMode.Multiview) ?? false; } }

        /// <summary>
        /// Ends a capture started by ActivateCapturingHotkey. The settings are written on the
        /// thread that raised the event, while UI updates are marshalled below.
        /// </summary>
        private void HotkeySpawnerNewHotkeySpawnedEventHandler(object sender, HotkeySpawnedEventArgs hotkeySpawnedEventArgs)
        {
            // The UI pause and the capture are ended before the captured key is stored.
            _uiPauser.ResumeAllUI();
            _hotkeySpawner.StopCapturing();

            // The flag set by the most recent bind method decides which slot receives the key.
            if (_capturingCenterViewHotkey)
            {
                _hidMapperSettings.CenterViewHotkeySettings = hotkeySpawnedEventArgs.NewHotkey;
                // The center-view hotkey is set to fire on both press and release. The enabled
                // hotkey keeps the triggers it was captured with.
                _hidMapperSettings.CenterViewHotkeySettings.TriggerOnRelease = true;
                _hidMapperSettings.CenterViewHotkeySettings.TriggerOnPress = true;
            }
            else
            {
                _hidMapperSettings.EnabledHotkeySettings = hotkeySpawnedEventArgs.NewHotkey;
            }
           

            _hidMapperSettings.EnabledHotkeyMode = SelectedEnabledMode;

            // Both texts are re-announced and both highlights cleared on the UI thread, whichever
            // slot was bound.
            Execute.OnUIThread(() =>
            {
                NotifyOfPropertyChange("CenterViewHotkeyText");
                NotifyOfPropertyChange("EnabledHotkeyText");

                EnabledBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.Transparent);
                CenterViewBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.Transparent);
            });
        }
        #endregion

    }


}
