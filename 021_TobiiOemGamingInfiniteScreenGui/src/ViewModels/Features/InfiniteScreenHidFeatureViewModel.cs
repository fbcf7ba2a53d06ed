/*
 * Binds a settings editor view to an InfiniteScreenHidFeature. Each public property reads or
 * writes the feature's Settings and raises property-change notifications so the bound view
 * re-reads dependent values. Angle limits are stored as fractions of a full turn and shown in
 * degrees by multiplying by 360; yaw values are also sign-inverted. The mirror-lock flags, and
 * extended view mode, keep a range symmetric about zero. Hotkey binding takes two steps: a bind
 * method records the wanted hotkey, highlights its button and pauses the UI, then the spawner's
 * event handler stores the captured key, resumes the UI and clears the pending target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using Caliburn.Micro;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Input.Hotkeys;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Properties;
using Math = System.Math;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    /// <summary>
    ///     Infinite screen hid feature view model.
    /// </summary>
    public class InfiniteScreenHidFeatureViewModel : FeatureBaseViewModel
    {
        /// <summary>
        /// Source of all settings read and written here. Several setters use its Settings without a
        /// null check, so they need Settings to be set.
        /// </summary>
        private readonly InfiniteScreenHidFeature _feature;
        /// <summary>
        /// Raises NewHotkeySpawned once a capture started with StartCapturing yields a key. The
        /// constructor subscribes the handler at the end of this class to that event.
        /// </summary>
        private readonly IHotkeySpawner _hotkeySpawner;
        /// <summary>
        /// Paused when a capture starts and resumed only by the hotkey handler, so UI input stays
        /// blocked until a key is captured.
        /// </summary>
        private readonly IUIPauser _uiPauser;

        /// <summary>
        /// Border brushes for the two bind buttons: white while that hotkey is being captured,
        /// transparent otherwise.
        /// </summary>
        private SolidColorBrush _enabledBindKeyHighlightBorderBrush;
        private SolidColorBrush _centerViewBindKeyHighlightBorderBrush;

        /// <summary>
        /// Which setting the next captured hotkey is written to. It is None when no capture is
        /// pending and is reset to None after every handled capture.
        /// </summary>
        private CapturableHotkey _hotkeyToCapture;

        public SensitivityGradientViewModel GazeViewSensitivityGradientViewModel { get; }
        public SensitivityGradientViewModel HeadViewSensitivityGradientViewModel { get; }

        public InfiniteScreenHidFeatureViewModel(InfiniteScreenHidFeature feature,
            Func<SensitivityGradient, SensitivityGradientViewModel> sensitivityGradientViewModelFactory,
            IHotkeySpawner hotkeySpawner,
            IUIPauser uiPauser) : base(feature)
        {
            this._feature = feature;
            this._hotkeySpawner = hotkeySpawner;
            // Subscribed here so captured keys reach HotkeySpawnerNewHotkeySpawnedEventHandler.
            // That handler relies on _hotkeyToCapture having been set by a bind method first.
            this._hotkeySpawner.NewHotkeySpawned += this.HotkeySpawnerNewHotkeySpawnedEventHandler;

            this._uiPauser = uiPauser;

            // Both start transparent, so no bind button is highlighted until a capture begins.
            this._enabledBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.Transparent);
            this._centerViewBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.Transparent);

            this.GazeViewSensitivityGradientViewModel = sensitivityGradientViewModelFactory(feature.Settings.GazeViewSensitivityGradient);
            // Any change in the gaze gradient is raised with an empty property name. WPF bindings
            // treat that as every property changed, so all bindings on this view model re-read.
            this.GazeViewSensitivityGradientViewModel.PropertyChanged += (sender, propertyChangedEventArgs) => { this.NotifyOfPropertyChange(string.Empty); };

            this.HeadViewSensitivityGradientViewModel = sensitivityGradientViewModelFactory(feature.Settings.HeadViewSensitivityGradient);
            // Head gradient changes are forwarded under their own property name, so only bindings
            // to a same-named property on this view model refresh.
            this.HeadViewSensitivityGradientViewModel.PropertyChanged +=
                (sender, propertyChangedEventArgs) => { this.NotifyOfPropertyChange(propertyChangedEventArgs.PropertyName); };
        }

        #region "Gaze related properties"

        /// <summary>
        ///     Gets if the gaze view mode visibility.
        /// </summary>
        public bool GazeViewModeVisibility
        {
            get
            {
                // Shown only when there is a real choice: more than one supported mode and at
                // least one that is not NormalViewMode. For example, {Normal} gives false and
                // {Normal, Extended} gives true.
                if (this.SupportedGazeViewModes.Count() > 1)
                {
                    return this.SupportedGazeViewModes.Any(supportedGazeViewMode => !supportedGazeViewMode.Equals(GazeViewMode.NormalViewMode));
                }
                return false;
            }
        }

        /// <summary>
        ///     Gets the supported gaze view modes.
        /// </summary>
        public IEnumerable<GazeViewMode> SupportedGazeViewModes => this._feature.Settings?.SupportedGazeViewModes ?? Enumerable.Empty<GazeViewMode>();

        /// <summary>
        ///     Gets gaze angle description.
        /// </summary>
        public string GazeAngleDescription => this.SelectedGazeViewMode == GazeViewMode.ExtendedViewMode ? Resources.ExtendedViewAngleDescription : Resources.FreeViewAngleDescription;
        /// <summary>
        ///     Gets or sets the selected gaze view mode.
        /// </summary>
        public GazeViewMode SelectedGazeViewMode
        {
            // Falls back to NormalViewMode when Settings is null.
            get { return this._feature.Settings?.GazeViewMode ?? GazeViewMode.NormalViewMode; }
            set
            {
                // Settings must be non-null here. The mode is stored before the help text, limit
                // visibility and description that depend on it are re-announced.
                this._feature.Settings.GazeViewMode = value;

                this.NotifyOfPropertyChange(() => this.SelectedGazeViewMode);
                this.NotifyOfPropertyChange(() => this.HotkeyCenterViewHelpText);
                this.NotifyOfPropertyChange(() => this.GazeViewAngleLimitVisibility);
                this.NotifyOfPropertyChange(() => this.GazeAngleDescription);

                // Re-assigning the stored lock flags runs the mirror-lock setters again. Those
                // setters re-symmetrize the yaw and pitch ranges when the new mode is extended
                // view or the lock is on. This reads the stored flags, not the getters, which also
                // report true in extended view.
                this.GazeViewYawMirrorLock = this._feature.Settings?.GazeViewYawMirrorLock ?? default(bool);
                this.GazeViewPitchMirrorLock = this._feature.Settings?.GazeViewPitchMirrorLock ?? default(bool);
            }
        }

        /// <summary>
        ///     Gets or sets the gaze tracking smoothing factor in percent.
        /// </summary>
        public double GazeTrackingSmoothingFactor
        {
            // Stored as a fraction and shown as a percentage: 0.25 in settings reads as 25, and
            // setting 40 stores 0.4.
            get { return this._feature.Settings.GazeTrackingSmoothingFactor * 100; }
            set
            {
                this._feature.Settings.GazeTrackingSmoothingFactor = value * 0.01;
                this.NotifyOfPropertyChange(() => this.GazeTrackingSmoothingFactor);
            }
        }

        public void ResetGazeViewSensitivitySettingsToDefault()
        {
            // Resets the gradient, then Refresh re-announces its bindings. The smoothing factor is
            // re-announced too, so its slider re-reads settings after the reset.
            this.GazeViewSensitivityGradientViewModel.ResetToDefault();
            this.GazeViewSensitivityGradientViewModel.Refresh();
            this.NotifyOfPropertyChange(() => this.GazeTrackingSmoothingFactor);
        }
        #endregion

        #region "Gaze view angle limit settings"
        /// <summary>
        ///     Gets a value indicating whether the gaze view angle limit is visible.
        /// </summary>
        public bool GazeViewAngleLimitVisibility =>
            this.SelectedGazeViewMode == GazeViewMode.ExtendedViewMode || this.SelectedGazeViewMode == GazeViewMode.MurasakiMode;

        #region "Gaze angle yaw related properties"
        /// <summary>
        /// Slider bounds in degrees, computed as the limit fraction times 360. A null Settings or
        /// null limits give 0.
        /// </summary>
        public double GazeViewYawAngleMinimum => this._feature.Settings?.GazeViewYawRangeLimits?.Minimum * 360 ?? default(double);

        public double GazeViewYawAngleMaximum => this._feature.Settings?.GazeViewYawRangeLimits?.Maximum * 360 ?? default(double);

        /// <summary>
        ///     Gets or sets gaze light view angle limit yaw minimum.
        /// </summary>
        public double GazeViewYawAngleLeft
        {
            // Shown as the negated minimum in degrees, so a stored minimum of -0.125 reads as 45.
            // A null Settings or range reads as 0.
            get { return -(this._feature.Settings?.GazeViewYawRange?.Minimum * 360 ?? default(double)); }
            set
            {
                // Ignored, with no notification, when Settings or the yaw range is null.
                if (this._feature.Settings.IsNotNull() && this._feature.Settings.GazeViewYawRange.IsNotNull())
                {
                    // Inverts the getter: 45 degrees becomes a stored minimum of -0.125.
                    var minimum = -value / 360;
                    // With the mirror lock on, the range is kept symmetric about zero. The lock is
                    // read from settings, so extended view alone does not take this branch.
                    if (this._feature.Settings.GazeViewYawMirrorLock.GetValueOrDefault())
                    {
                        // A negative minimum is mirrored to the maximum: minimum -0.125 sets
                        // maximum 0.125 before the minimum itself is stored below.
                        if (minimum < 0)
                        {
                            this._feature.Settings.GazeViewYawRange.Maximum = -minimum;
                            this.NotifyOfPropertyChange(() => this.GazeViewYawAngleRight);
                        }
                        else
                        {
                            // A value of 0 or less would give a mirrored range that is empty or
                            // inverted, so both ends collapse to 0 and the setter returns early.
                            this._feature.Settings.GazeViewYawRange.Minimum = 0;
                            this.NotifyOfPropertyChange(() => this.GazeViewYawAngleLeft);
                            this._feature.Settings.GazeViewYawRange.Maximum = 0;
                            this.NotifyOfPropertyChange(() => this.GazeViewYawAngleRight);
                            return;
                        }
                    }
                    else if (minimum > this._feature.Settings.GazeViewYawRange.Maximum)
                    {
                        // Without the lock, a minimum above the maximum pushes the maximum up to
                        // it, keeping minimum <= maximum.
                        this._feature.Settings.GazeViewYawRange.Maximum = minimum;
                        this.NotifyOfPropertyChange(() => this.GazeViewYawAngleRight);
                    }

                    // Stored after any adjustment of the maximum, so both ends are consistent when
                    // the Left notification fires.
                    this._feature.Settings.GazeViewYawRange.Minimum = minimum;
                    this.NotifyOfPropertyChange(() => this.GazeViewYawAngleLeft);
                }
            }
        }

        /// <summary>
        ///     Gets or sets gaze light view angle limit yaw maximum.
        /// </summary>
        public double GazeViewYawAngleRight
        {
            // Shown as the negated maximum in degrees, so a stored maximum of 0.125 reads as -45.
            get { return -(this._feature.Settings?.GazeViewYawRange?.Maximum * 360 ?? default(double)); }
            set
            {
                if (this._feature.Settings.IsNotNull() && this._feature.Settings.GazeViewYawRange.IsNotNull())
                {
                    // Inverts the getter: -45 degrees becomes a stored maximum of 0.125.
                    var maximum = -value / 360;
                    if (this._feature.Settings.GazeViewYawMirrorLock.GetValueOrDefault())
                    {
                        // Mirror lock: a positive maximum sets the minimum to its negation, so
                        // maximum 0.125 gives minimum -0.125.
                        if (maximum > 0)
                        {
                            this._feature.Settings.GazeViewYawRange.Minimum = -maximum;
                            this.NotifyOfPropertyChange(() => this.GazeViewYawAngleLeft);
                        }
                        else
                        {
                            // A maximum of 0 or less cannot be mirrored into a valid range, so
                            // both ends collapse to 0 and the setter returns.
                            this._feature.Settings.GazeViewYawRange.Minimum = 0;
                            this.NotifyOfPropertyChange(() => this.GazeViewYawAngleLeft);
                            this._feature.Settings.GazeViewYawRange.Maximum = 0;
                            this.NotifyOfPropertyChange(() => this.GazeViewYawAngleRight);
                            return;
                        }
                    }
                    else if (maximum < this._feature.Settings.GazeViewYawRange.Minimum)
                    {
                        // Without the lock, a maximum below the minimum drags the minimum down to
                        // it.
                        this._feature.Settings.GazeViewYawRange.Minimum = maximum;
                        this.NotifyOfPropertyChange(() => this.GazeViewYawAngleLeft);
                    }

                    this._feature.Settings.GazeViewYawRange.Maximum = maximum;
                    this.NotifyOfPropertyChange(() => this.GazeViewYawAngleRight);
                }
            }
        }
        #endregion

        #region "Gaze angle pitch related properties"
        /// <summary>
        /// Pitch bounds in degrees. Unlike yaw, they are not sign-inverted. A null Settings or null
        /// limits give 0.
        /// </summary>
        public double GazeViewPitchAngleMinimum => this._feature.Settings?.GazeViewPitchRangeLimits?.Minimum * 360 ?? default(double);

        public double GazeViewPitchAngleMaximum => this._feature.Settings?.GazeViewPitchRangeLimits?.Maximum * 360 ?? default(double);

        /// <summary>
        ///     Gets or sets gaze light view angle limit pitch maximum.
        /// </summary>
        public double GazeViewPitchAngleTop
        {
            // Pitch is shown without negation: a stored maximum of 0.1 reads as 36 degrees.
            get { return this._feature.Settings?.GazeViewPitchRange?.Maximum * 360 ?? default(double); }
            set
            {
                if (this._feature.Settings.IsNotNull() && this._feature.Settings.GazeViewPitchRange.IsNotNull())
                {
                    // 36 degrees becomes a stored maximum of 0.1.
                    var maximum = value / 360;
                    if (this._feature.Settings.GazeViewPitchMirrorLock.GetValueOrDefault())
                    {
                        // Mirror lock: the bottom follows as the negated top.
                        if (maximum > 0)
                        {
                            this._feature.Settings.GazeViewPitchRange.Minimum = -maximum;
                            this.NotifyOfPropertyChange(() => this.GazeViewPitchAngleBottom);
                        }
                        else
                        {
                            // A top of 0 or below collapses both ends to 0 and returns early.
                            this._feature.Settings.GazeViewPitchRange.Minimum = 0;
                            this.NotifyOfPropertyChange(() => this.GazeViewPitchAngleBottom);
                            this._feature.Settings.GazeViewPitchRange.Maximum = 0;
                            this.NotifyOfPropertyChange(() => this.GazeViewPitchAngleTop);
                            return;
                        }
                    }
                    else if (maximum < this._feature.Settings.GazeViewPitchRange.Minimum)
                    {
                        // Without the lock, the minimum is lowered so that minimum <= maximum
                        // still holds.
                        this._feature.Settings.GazeViewPitchRange.Minimum = maximum;
                        this.NotifyOfPropertyChange(() => this.GazeViewPitchAngleBottom);
                    }

                    this._feature.Settings.GazeViewPitchRange.Maximum = maximum;
                    this.NotifyOfPropertyChange(() => this.GazeViewPitchAngleTop);
                }
            }
        }

        /// <summary>
        ///     Gets or sets gaze light view angle limit pitch minimum.
        /// </summary>
        public double GazeViewPitchAngleBottom
        {
            // A stored minimum of -0.1 reads as -36 degrees.
            get { return this._feature.Settings?.GazeViewPitchRange?.Minimum * 360 ?? default(double); }
            set
            {
                if (this._feature.Settings.IsNotNull() && this._feature.Settings.GazeViewPitchRange.IsNotNull())
                {
                    var minimum = value / 360;
                    if (this._feature.Settings.GazeViewPitchMirrorLock.GetValueOrDefault())
                    {
                        // Mirror lock: a negative bottom sets the top to its magnitude.
                        if (minimum < 0)
                        {
                            this._feature.Settings.GazeViewPitchRange.Maximum = -minimum;
                            this.NotifyOfPropertyChange(() => this.GazeViewPitchAngleTop);
                        }
                        else
                        {
                            // A bottom of 0 or above collapses both ends to 0 and returns.
                            this._feature.Settings.GazeViewPitchRange.Minimum = 0;
                            this.NotifyOfPropertyChange(() => this.GazeViewPitchAngleBottom);
                            this._feature.Settings.GazeViewPitchRange.Maximum = 0;
                            this.NotifyOfPropertyChange(() => this.GazeViewPitchAngleTop);
                            return;
                        }
                    }
                    else if (minimum > this._feature.Settings.GazeViewPitchRange.Maximum)
                    {
                        // Without the lock, the maximum is raised when the new minimum exceeds it.
                        this._feature.Settings.GazeViewPitchRange.Maximum = minimum;
                        this.NotifyOfPropertyChange(() => this.GazeViewPitchAngleTop);
                    }

                    this._feature.Settings.GazeViewPitchRange.Minimum = minimum;
                    this.NotifyOfPropertyChange(() => this.GazeViewPitchAngleBottom);
                }
            }
        }
        #endregion

        public bool GazeViewYawMirrorLock
        {
            // Reported as locked whenever extended view is selected, whatever flag is stored.
            get { return this.IsSelectedGazeViewModeExtendedView || (this._feature.Settings?.GazeViewYawMirrorLock ?? default(bool)); }
            set
            {
                // Ignored, with no notification, unless Settings, the yaw range and its limits are
                // all present.
                if (this._feature.Settings.IsNotNull() && this._feature.Settings.GazeViewYawRange.IsNotNull() && this._feature.Settings.GazeViewYawRangeLimits.IsNotNull())
                {
                    this._feature.Settings.GazeViewYawMirrorLock = value;
                    // Extended view forces symmetrizing even when the stored flag is false.
                    if (this.IsSelectedGazeViewModeExtendedView || this._feature.Settings.GazeViewYawMirrorLock.GetValueOrDefault())
                    {
                        var yawMinimum = this._feature.Settings.GazeViewYawRange.Maximum;
                        var yawMaximum = this._feature.Settings.GazeViewYawRange.Minimum;
                        // The wider side sets the symmetric half-width in degrees. For a range of
                        // -0.1 to 0.05, the base is 0.1 * 360 = 36.
                        var yawBaseValue = Math.Max(Math.Abs(yawMinimum), Math.Abs(yawMaximum)) * 360;

                        // Right is assigned first, clamped using the lower limit, then Left,
                        // clamped using the upper limit. With limits of -0.25 and 0.25, the
                        // example gives Right -36 and Left 36, which leaves the range at -0.1 to
                        // 0.1.
                        this.GazeViewYawAngleRight = Math.Max(-yawBaseValue, this._feature.Settings.GazeViewYawRangeLimits.Minimum * 360);
                        this.GazeViewYawAngleLeft = Math.Min(yawBaseValue, this._feature.Settings.GazeViewYawRangeLimits.Maximum * 360);
                    }

                    this.NotifyOfPropertyChange(() => GazeViewYawMirrorLock);
                }
            }
        }

        public bool GazeViewPitchMirrorLock
        {
            get { return this.IsSelectedGazeViewModeExtendedView || (this._feature.Settings?.GazeViewPitchMirrorLock ?? default(bool)); }
            set
            {
                if (this._feature.Settings.IsNotNull() && this._feature.Settings.GazeViewPitchRange.IsNotNull() && this._feature.Settings.GazeViewPitchRangeLimits.IsNotNull())
                {
                    this._feature.Settings.GazeViewPitchMirrorLock = value;
                    if (this.IsSelectedGazeViewModeExtendedView || this._feature.Settings.GazeViewPitchMirrorLock.GetValueOrDefault())
                    {
                        var pitchMinimum = this._feature.Settings.GazeViewPitchRange.Minimum;
                        var pitchMaximum = this._feature.Settings.GazeViewPitchRange.Maximum;
                        // Half-width from the larger magnitude: a pitch range of -0.05 to 0.1
                        // gives 36 degrees.
                        var pitchBaseValue = Math.Max(Math.Abs(pitchMinimum), Math.Abs(pitchMaximum)) * 360;

                        // Bottom is clamped at the lower limit and set before Top, which is
                        // clamped at the upper limit. The example yields -36 and 36 when the
                        // limits allow it.
                        this.GazeViewPitchAngleBottom = Math.Max(-pitchBaseValue, this._feature.Settings.GazeViewPitchRangeLimits.Minimum * 360);
                        this.GazeViewPitchAngleTop = Math.Min(pitchBaseValue, this._feature.Settings.GazeViewPitchRangeLimits.Maximum * 360);
                    }

                    this.NotifyOfPropertyChange(() => GazeViewPitchMirrorLock);
                }
            }
        }

        /// <summary>
        ///     Gets if the gaze view yaw pitch range slider visibility.
        /// </summary>
        public bool GazeViewYawPitchRangeSliderVisibility
        {
            get
            {
                // The sliders are shown whenever Settings exists.
                return this._feature.Settings.IsNotNull();
            }
        }
        #endregion

        public void ResetGazeViewAngleLimitsSettingsToDefault()
        {
            // The yaw lock is turned on and the pitch lock off before the angles are set, because
            // the lock state decides how the following setters adjust the other end.
            if (this._feature.Settings.IsNotNull())
            {
                this.GazeViewYawMirrorLock = true;
                this.GazeViewPitchMirrorLock = false;

                // Right is set from the upper limit, then Left from the lower. With the yaw lock
                // on, each setter mirrors its side, so limits of -0.25 and 0.25 end as a range of
                // -0.25 to 0.25 (Left 90, Right -90).
                this.GazeViewYawAngleRight = -this._feature.Settings.GazeViewYawRangeLimits.Maximum * 360;
                this.GazeViewYawAngleLeft = -this._feature.Settings.GazeViewYawRangeLimits.Minimum * 360;

                // Pitch is unlocked, so it takes each limit directly. Top is set first; if the
                // upper limit is below the current minimum, the minimum is lowered before Bottom
                // is stored.
                this.GazeViewPitchAngleTop = this._feature.Settings.GazeViewPitchRangeLimits.Maximum * 360;
                this.GazeViewPitchAngleBottom = this._feature.Settings.GazeViewPitchRangeLimits.Minimum * 360;
            }
        }
        #region "DeadZone properties"
        /// <summary>
        ///     Gets if the any deadZone feature is available in the list.
        /// </summary>
        public Boolean DeadZoneFeaturesVisibility => this._feature.Settings.DeadZones.Any();

        /// <summary>
        ///     Gets or sets the number of miliSeconds to stop the smoothing.
        /// </summary>
        public Double DeadZoneStopTime
        {
            // Reads 0 when Settings is null, and the setter then ignores writes.
            get { return this._feature.Settings?.DeadZoneStopTime ?? default(Double); }
            set
            {
                if (this._feature.Settings.IsNotNull())
                {
                    this._feature.Settings.DeadZoneStopTime = value;
                    this.NotifyOfPropertyChange(() => this.DeadZoneStopTime);
                }
            }
        }

        public void ResetDeadZoneSettingsToDefault()
        {
            // Settings resets its own dead-zone values; only the stop time is re-announced here.
            this._feature.Settings.ResetDeadZoneSettingsToDefault();
            this.NotifyOfPropertyChange(() => this.DeadZoneStopTime);
        }
        #endregion

        #region "Head related properties"

        /// <summary>
        ///     Gets a value indicating whether eye light head view visible.
        /// </summary>
        public bool HeadViewVisibility => this.HeadViewModeVisibility;

        /// <summary>
        ///     Gets a value indicating whether eye light head view visible.
        /// </summary>
        public bool HeadViewModeVisibility
        {
            get
            {
                // Gated on the count of supported gaze modes. It is then true only if some
                // supported head mode differs from NormalView.
                if (this.SupportedGazeViewModes.Count() > 1)
                {
                    return this.SupportedHeadViewModes.Any(supportedHeadViewMode => !supportedHeadViewMode.Equals(HeadViewMode.NormalView));
                }
                return false;
            }
        }
        /// <summary>
        ///     Gets the supported head view modes.
        /// </summary>
        public IEnumerable<HeadViewMode> SupportedHeadViewModes => this._feature.Settings?.SupportedHeadViewModes ?? Enumerable.Empty<HeadViewMode>();

        /// <summary>
        ///     Gets or sets the selected head view mode.
        /// </summary>
        public HeadViewMode SelectedHeadViewMode
        {
            // Falls back to NormalView when Settings is null.
            get { return this._feature.Settings?.HeadViewMode ?? HeadViewMode.NormalView; }
            set
            {
                this._feature.Settings.HeadViewMode = value;
                // An empty property name refreshes every binding on this view model.
                this.NotifyOfPropertyChange(string.Empty);
            }
        }

        /// <summary>
        ///     Gets or sets the input smoothing factor used by head tracking algoritm.
        /// </summary>
        public double HeadTrackingInputSmoothingFactor
        {
            // Percent view of a stored fraction, as for the gaze factor: 0.3 reads as 30.
            get { return this._feature.Settings.HeadTrackingSmoothingFactor * 100; }
            set
            {
                this._feature.Settings.HeadTrackingSmoothingFactor = value * 0.01;
                this.NotifyOfPropertyChange(() => this.HeadTrackingInputSmoothingFactor);
            }
        }

        public void ResetHeadViewSensitivitySettingsToDefault()
        {
            // Same reset sequence as the gaze gradient, applied to the head gradient and the head
            // smoothing factor.
            this.HeadViewSensitivityGradientViewModel.ResetToDefault();
            this.HeadViewSensitivityGradientViewModel.Refresh();
            this.NotifyOfPropertyChange(() => this.HeadTrackingInputSmoothingFactor);
        }
        #endregion

        #region "Hotkey properties"

        /// <summary>
        ///     Gets or sets the enabled hotkey mode.
        /// </summary>
        public EnableMode SelectedEnabledMode
        {
            get { return this._feature.Settings.EnabledHotkeyMode; }
            set
            {
                this._feature.Settings.EnabledHotkeyMode = value;
                this.NotifyOfPropertyChange(() => this.SelectedEnabledMode);
            }
        }

        /// <summary>
        ///     Gets the hotkey to center view
        /// </summary>
        public string CenterViewHotkeyText => this._feature.Settings.CenterViewHotkeySettings.ToString();

        /// <summary>
        ///     Gets or sets a value indicating whether the view is centered when disabled.
        /// </summary>
        public Boolean IsCenterViewOnDisableEnabled
        {
            get { return this._feature.Settings.IsCenterViewOnDisableEnabled; }
            set
            {
                this._feature.Settings.IsCenterViewOnDisableEnabled = value;
                this.NotifyOfPropertyChange(() => this.IsCenterViewOnDisableEnabled);
            }
        }
        /// <summary>
        ///     Gets the help text for the center view hotkey.
        /// </summary>
        public string HotkeyCenterViewHelpText
        {
            get
            {
                // DirectViewMode may use an application-specific help text. The other three listed
                // modes share one text, and any other mode gets an empty string.
                switch (this.SelectedGazeViewMode)
                {
                    case GazeViewMode.DirectViewMode:
                        var id = this._feature.Settings.SupportedApplication;

                        if (id.IsNotNull())
                        {
                            // Builds the resource key from the application id's text, with hyphens
                            // removed and upper-cased, plus a fixed suffix from resources. For
                            // example, an id rendered as ab-cd gives ABCD followed by the suffix.
                            var resourceKeyName = id.ToString().Replace("-", "").ToUpperInvariant() + Resources.SupportedApplicationHotkeyCenterDirectViewHelpResourceKeyName;
                            // Looks up the key for the resources' culture;
                            // ResourceManager.GetString yields null when no entry exists.
                            var resourceValue = Resources.ResourceManager.GetString(resourceKeyName, Resources.Culture);

                            if (resourceValue.IsNotNullAndNotEmpty())
                            {
                                return resourceValue;
                            }
                        }

                        // Falls back to the generic direct-view help when the id is null or no
                        // non-empty entry exists.
                        return Resources.HotkeyCenterDirectViewHelp;

                    case GazeViewMode.NormalViewMode:
                    case GazeViewMode.ExtendedViewMode:
                    case GazeViewMode.MurasakiMode:
                        return Resources.HotkeyCenterViewHelp;

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        ///     Gets the hotkey to enable/disable InfiniteScreenFloatingWindow.
        /// </summary>
        public string EnabledHotkeyText => this._feature.Settings.EnabledHotkeySettings.ToString();

        /// <summary>
        ///     Gets the hotkey to enable/disable InfiniteScreenFloatingWindow bind key highlight bordor brush.
        /// </summary>
        public SolidColorBrush EnabledBindKeyHighlightBorderBrush
        {
            get { return this._enabledBindKeyHighlightBorderBrush; }
            set
            {
                this._enabledBindKeyHighlightBorderBrush = value;
                this.NotifyOfPropertyChange(() => this.EnabledBindKeyHighlightBorderBrush);
            }
        }

        /// <summary>
        ///     Gets the hotkey to center InfiniteScreenFloatingWindow bind key highlight bordor brush.
        /// </summary>
        public SolidColorBrush CenterViewBindKeyHighlightBorderBrush
        {
            get { return this._centerViewBindKeyHighlightBorderBrush; }
            set
            {
                this._centerViewBindKeyHighlightBorderBrush = value;
                this.NotifyOfPropertyChange(() => this.CenterViewBindKeyHighlightBorderBrush);
            }
        }
        /// <summary>
        /// Starts a capture. The UI stays paused until HotkeySpawnerNewHotkeySpawnedEventHandler
        /// resumes it, which happens only when a hotkey is spawned.
        /// </summary>
        public void ActivateCapturingHotkey()
        {
            // Stop ui interaction so that user can press buttons on the mouse/keyboard
            this._uiPauser.PauseAllUI();

            // Start capturing key in another thread, so the UI gets focus
            ThreadPool.QueueUserWorkItem(o =>
            {
                // Wait some milliseconds to let the ui thread lose focus
                Thread.Sleep(100);
                this._hotkeySpawner.StartCapturing();
            });
        }

        /// <summary>
        ///     Assign a new hotkey to enable/disable <see cref="InfiniteScreenFloatingWindow"/>.
        /// </summary>
        public void EnabledBindKey()
        {
            // The target is recorded before capture starts, so the handler knows to write the
            // enable hotkey.
            this._hotkeyToCapture = CapturableHotkey.Enable;
            // The white border marks the button waiting for a key; the handler sets it back to
            // transparent.
            this.EnabledBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.White);
            this.ActivateCapturingHotkey();
        }

        /// <summary>
        ///     Unassign previous hotkey to enable/disable <see cref="InfiniteScreenFloatingWindow"/>.
        /// </summary>
        public void EnabledBindKeyUnassign()
        {
            // Replaces the hotkey with an unassigned one. The text is re-announced so the label
            // shows the new settings' ToString.
            this._feature.Settings.EnabledHotkeySettings = new UnassignedHotkeySettings();
            this.NotifyOfPropertyChange(() => this.EnabledHotkeyText);
        }

        /// <summary>
        ///     Assign a new hotkey to center <see cref="InfiniteScreenFloatingWindow"/>.
        /// </summary>
        public void CenterViewBindKey()
        {
            // Same flow as EnabledBindKey, but targeting the center-view hotkey.
            this._hotkeyToCapture = CapturableHotkey.Center;
            this.CenterViewBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.White);
            this.ActivateCapturingHotkey();
        }

        /// <summary>
        ///     Unassign previous hotkey to center <see cref="InfiniteScreenFloatingWindow"/>.
        /// </summary>
        public void CenterViewBindKeyUnassign()
        {
            // Clears the center-view hotkey in the same way as EnabledBindKeyUnassign.
            this._feature.Settings.CenterViewHotkeySettings = new UnassignedHotkeySettings();
            this.NotifyOfPropertyChange(() => this.CenterViewHotkeyText);
        }

        #endregion

        #region "Private methods"

        /// <summary>
        ///     Checks if selected mode is extended view
        /// </summary>
        private Boolean IsSelectedGazeViewModeExtendedView => (this._feature.Settings?.GazeViewMode).GetValueOrDefault().Equals(GazeViewMode.ExtendedViewMode);
        
        /// <summary>
        ///     Handle a new HotkeySpawned event.
        /// </summary>
        private void HotkeySpawnerNewHotkeySpawnedEventHandler(object sender, HotkeySpawnedEventArgs hotkeySpawnedEventArgs)
        {
            // The UI is resumed and capture is stopped first, whatever the pending target,
            // including None.
            this._uiPauser.ResumeAllUI();
            this._hotkeySpawner.StopCapturing();

            switch (this._hotkeyToCapture)
            {
                case CapturableHotkey.Enable:
                    // Stores the captured key as the enable/disable hotkey.
                    this._feature.Settings.EnabledHotkeySettings = hotkeySpawnedEventArgs.NewHotkey;
                    this._feature.Settings.EnabledHotkeyMode = this.SelectedEnabledMode;
                    // The notification and brush reset are marshalled to the UI thread, so bound
                    // controls update there whichever thread raises the event.
                    Execute.OnUIThread(() =>
                    {
                        this.NotifyOfPropertyChange(() => this.EnabledHotkeyText);
                        this.EnabledBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.Transparent);
                    });

                    break;

                case CapturableHotkey.Center:
                    this._feature.Settings.CenterViewHotkeySettings = hotkeySpawnedEventArgs.NewHotkey;
                    // The stored center-view hotkey is marked to fire on both press and release.
                    this._feature.Settings.CenterViewHotkeySettings.TriggerOnRelease = true;
                    this._feature.Settings.CenterViewHotkeySettings.TriggerOnPress = true;
                    Execute.OnUIThread(() =>
                    {
                        this.NotifyOfPropertyChange(() => this.CenterViewHotkeyText);
                        this.CenterViewBindKeyHighlightBorderBrush = new SolidColorBrush(Colors.Transparent);
                    });

                    break;
            }

            // Clearing the target means a later event without a new bind call writes no setting,
            // though it still resumes the UI and stops capture.
            this._hotkeyToCapture = CapturableHotkey.None;
        }

        /// <summary>
        ///     An enumeration for capturable hotkeys.
        /// </summary>
        private enum CapturableHotkey
        {
            /// <summary>
            /// No capture pending; the handler's switch has no case for this value, so nothing is
            /// written.
            /// </summary>
            None,
            Enable,
            Center,
        }
        #endregion
    }
}
