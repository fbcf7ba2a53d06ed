/*
 * Holds the user's eye- and head-tracking view settings and reports every change through
 * PropertyChanged. The constructors seed the values, Validate fills in missing parts and pulls the
 * dead-zone stop times into range, and the dead zones are then added. The same Validate runs again
 * after deserialization. FeatureSettingsAsDictionary reads the current values out by property
 * name, and UpdateFeatureSettings writes such a dictionary back through reflection and Json.NET
 * tokens. Settable properties mostly raise PropertyChanged through the private OnPropertyChanged,
 * whose caller-name default supplies the property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Input;
using Tobii.Oem.Gaming.Common.Input.Hotkeys;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;

namespace Tobii.Oem.Gaming.GameHub.Domain
{
    /// <summary>
    /// The contract name differs from the class name, and SerializationName reads it back from this
    /// attribute.
    /// </summary>
    [DataContract(Namespace = "Tobii", Name = "HidMapperSettings")]
    public sealed class InfiniteScreenHidSettings: INotifyPropertyChanged
    {
        /// <summary>
        /// The main constructor: every other constructor ends here, and the two other
        /// four-argument-or-more overloads supply either an empty dead-zone list or fixed ranges
        /// and a fixed head gradient.
        /// </summary>
        public InfiniteScreenHidSettings(SensitivityGradient defaultGazeViewSensitivityGradient, double defaultGazeTrackingSmoothingFactor, DoubleValueRange gazeViewYawRange, DoubleValueRange gazeViewPitchRange, DoubleValueRange gazeViewYawRangeLimits, DoubleValueRange gazeViewPitchRangeLimits, SensitivityGradient defaultHeadViewSensitivityGradient, double defaultHeadTrackingSmoothingFactor, IEnumerable<IDeadZone> deadZones)
        {
            _gazeViewSensitivityGradient = new SensitivityGradient(defaultGazeViewSensitivityGradient);
            // The passed smoothing value becomes both the current value and the value the reset
            // methods restore.
            _gazeTrackingSmoothingFactor = _defaultGazeTrackingSmoothingFactor = defaultGazeTrackingSmoothingFactor;
            _gazeViewYawRange = gazeViewYawRange;
            _gazeViewPitchRange = gazeViewPitchRange;
            _gazeViewYawRangeLimits = gazeViewYawRangeLimits;
            _gazeViewPitchRangeLimits = gazeViewPitchRangeLimits;
            _headViewSensitivityGradient = new SensitivityGradient(defaultHeadViewSensitivityGradient);
            _headTrackingSmoothingFactor = _defaultHeadTrackingSmoothingFactor = defaultHeadTrackingSmoothingFactor;
            // The stickiness and hotkey mode get fixed starting values. The mode is written to the
            // field, not the property, because the property setter would touch
            // _enabledHotkeySettings, which is still null until Validate runs.
            _deadZoneStickinessSecs = 0.3f;
            _enabledHotkeyMode = EnableMode.Toggle;

            // Validate must come before AddRange because it creates the _deadZones list. AddRange
            // on a null sequence throws ArgumentNullException.
            Validate();
            DeadZones.AddRange(deadZones);

            this.RaiseOnAllChildPropertyChanged(OnPropertyChanged);
        }

        public InfiniteScreenHidSettings(SensitivityGradient gazeViewSensitivityGradient, double gazeTrackingInputSmoothingFactor, DoubleValueRange gazeViewYawRange, DoubleValueRange gazeViewPitchRange, DoubleValueRange gazeViewYawRangeLimits, DoubleValueRange gazeViewPitchRangeLimits, SensitivityGradient headViewSensitivityGradient, double headTrackingInputSmoothingFactor) : this(gazeViewSensitivityGradient, gazeTrackingInputSmoothingFactor, gazeViewYawRange, gazeViewPitchRange, gazeViewYawRangeLimits, gazeViewPitchRangeLimits, headViewSensitivityGradient, headTrackingInputSmoothingFactor, new List<IDeadZone>())
        {
        }

        /// <summary>
        /// Uses ±0.5 for all four yaw and pitch ranges and limits, a fixed head gradient and a head
        /// smoothing factor of 0.0.
        /// </summary>
        public InfiniteScreenHidSettings(SensitivityGradient gazeViewSensitivityGradient, double gazeTrackingInputSmoothingFactor) : this(gazeViewSensitivityGradient, gazeTrackingInputSmoothingFactor, new DoubleValueRange(-0.5, 0.5), new DoubleValueRange(-0.5, 0.5), new DoubleValueRange(-0.5, 0.5), new DoubleValueRange(-0.5, 0.5),new SensitivityGradient(0.5, 1.0, 0.5, 0.0, 1.0), 0.0)
        {
        }

        public InfiniteScreenHidSettings(SensitivityGradient gazeViewSensitivityGradient,
                                         double gazeTrackingInputSmoothingFactor, IEnumerable<IDeadZone> deadZones) : this(
            gazeViewSensitivityGradient, gazeTrackingInputSmoothingFactor, new DoubleValueRange(-0.5, 0.5),
            new DoubleValueRange(-0.5, 0.5),
            new DoubleValueRange(-0.5, 0.5), new DoubleValueRange(-0.5, 0.5),
            new SensitivityGradient(0.5, 1.0, 0.5, 0.0, 1.0), 0.0, deadZones)
        {
        }

        /// <summary>
        /// A null range is replaced on first read with −0.5 to 0.5, so callers never get null. That
        /// replacement raises no PropertyChanged.
        /// </summary>
        public DoubleValueRange GazeViewYawRange
        {
            get
            {
                if (ObjectExtensions.IsNull(_gazeViewYawRange))
                {
                    _gazeViewYawRange = new DoubleValueRange(-0.5, 0.5);
                }
                return _gazeViewYawRange;
            }
            set
            {
                _gazeViewYawRange = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The null fallback here is −0.25 to 0.25, narrower than the yaw fallback.
        /// </summary>
        public DoubleValueRange GazeViewPitchRange
        {
            get
            {
                if (ObjectExtensions.IsNull(_gazeViewPitchRange))
                {
                    _gazeViewPitchRange = new DoubleValueRange(-0.25, 0.25);
                }
                return _gazeViewPitchRange;
            }
            set
            {
                _gazeViewPitchRange = value;
                OnPropertyChanged();
            }
        }

        public DoubleValueRange GazeViewYawRangeLimits
        {
            get
            {
                if (ObjectExtensions.IsNull(_gazeViewYawRangeLimits))
                {
                    _gazeViewYawRangeLimits = new DoubleValueRange(-0.5, 0.5);
                }
                return _gazeViewYawRangeLimits;
            }
            set
            {
                _gazeViewYawRangeLimits = value;
                OnPropertyChanged();
            }
        }

        public DoubleValueRange GazeViewPitchRangeLimits
        {
            get
            {
                if (ObjectExtensions.IsNull(_gazeViewPitchRangeLimits))
                {
                    _gazeViewPitchRangeLimits = new DoubleValueRange(-0.25, 0.25);
                }
                return _gazeViewPitchRangeLimits;
            }
            set
            {
                _gazeViewPitchRangeLimits = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The mirror locks are nullable so that Validate can tell an unset value from false. These
        /// setters raise no PropertyChanged.
        /// </summary>
        public bool? GazeViewYawMirrorLock
        {
            get
            {
                return _gazeViewYawMirrorLock;
            }
            set
            {
                _gazeViewYawMirrorLock = value;
            }
        }

        public bool? GazeViewPitchMirrorLock
        {
            get
            {
                return _gazeViewPitchMirrorLock;
            }
            set
            {
                _gazeViewPitchMirrorLock = value;
            }
        }

        public bool InvertYAxis { get; set; }

        public GazeViewMode GazeViewMode
        {
            get
            {
                return _gazeViewMode;
            }
            set
            {
                _gazeViewMode = value;
            }
        }

        public HeadViewMode HeadViewMode
        {
            get
            {
                return _headViewMode;
            }
            set
            {
                _headViewMode = value;
            }
        }

        public IEnumerable<GazeViewMode> SupportedGazeViewModes {get; set;}
        public IEnumerable<HeadViewMode> SupportedHeadViewModes {get; set;}

        public double CameraInterpolationFactor
        {
            get
            {
                return _cameraInterpolationFactor;
            }
            set
            {
                _cameraInterpolationFactor = value;
                OnPropertyChanged();
            }
        }

        public SensitivityGradient GazeViewSensitivityGradient
        {
            get
            {
                return _gazeViewSensitivityGradient;
            }
            set
            {
                _gazeViewSensitivityGradient = value;
                OnPropertyChanged();
            }
        }

        public double GazeTrackingSmoothingFactor
        {
            get
            {
                return _gazeTrackingSmoothingFactor;
            }
            set
            {
                _gazeTrackingSmoothingFactor = value;
                OnPropertyChanged();
            }
        }

        public double DefaultGazeTrackingSmoothingFactor
        {
            get
            {
                return _defaultGazeTrackingSmoothingFactor;
            }
            set
            {
                _defaultGazeTrackingSmoothingFactor = value;
                OnPropertyChanged();
            }
        }

        public SensitivityGradient HeadViewSensitivityGradient
        {
            get
            {
                return _headViewSensitivityGradient;
            }
            set
            {
                _headViewSensitivityGradient = value;
                OnPropertyChanged();
            }
        }

        public double HeadTrackingSmoothingFactor
        {
            get
            {
                return _headTrackingSmoothingFactor;
            }
            set
            {
                _headTrackingSmoothingFactor = value;
                OnPropertyChanged();
            }
        }

        public double DefaultHeadTrackingSmoothingFactor
        {
            get
            {
                return _defaultHeadTrackingSmoothingFactor;
            }
            set
            {
                _defaultHeadTrackingSmoothingFactor = value;
                OnPropertyChanged();
            }
        }

        public HotkeySettings EnabledHotkeySettings
        {
            get
            {
                return _enabledHotkeySettings;
            }
            set
            {
                _enabledHotkeySettings = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Besides storing the mode, the setter rewrites the trigger flags on whatever hotkey
        /// object is current. Toggle fires on press only; HoldAndRelease and any other value fire
        /// on both press and release. A later assignment to EnabledHotkeySettings replaces the
        /// object and does not reapply these flags.
        /// </summary>
        public EnableMode EnabledHotkeyMode
        {
            get
            {
                return _enabledHotkeyMode;
            }
            set
            {
                _enabledHotkeyMode = value;
                switch (_enabledHotkeyMode)
                {
                    case EnableMode.Toggle:
                        _enabledHotkeySettings.TriggerOnPress = true;
                        _enabledHotkeySettings.TriggerOnRelease = false;
                        break;
                    case EnableMode.HoldAndRelease:
                    default:
                        _enabledHotkeySettings.TriggerOnPress = true;
                        _enabledHotkeySettings.TriggerOnRelease = true;
                        break;
                }
                OnPropertyChanged();
            }
        }

        public bool IsCenterViewOnDisableEnabled
        {
            get
            {
                return _isCenterViewOnDisableEnabled;
            }
            set
            {
                _isCenterViewOnDisableEnabled = value;
                OnPropertyChanged();
            }
        }

        public HotkeySettings CenterViewHotkeySettings
        {
            get
            {
                return _centerViewHotkeySettings;
            }
            set
            {
                _centerViewHotkeySettings = value;
                OnPropertyChanged();
            }
        }

        public double DefaultDeadZoneStopTime
        {
            get
            {
                return _defaultDeadZoneStopTime;
            }
            set
            {
                _defaultDeadZoneStopTime = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the stored stop time when one has been set, otherwise the default. Once a value
        /// is assigned, including by ResetDeadZoneSettingsToDefault, the stored value wins even if
        /// the default changes later.
        /// </summary>
        public double DeadZoneStopTime
        {
            get
            {
                if (!ObjectExtensions.IsNull(_deadZoneStopTime))
                {
                    return (double)_deadZoneStopTime;
                }
                return _defaultDeadZoneStopTime;
            }
            set
            {
                _deadZoneStopTime = value;
                OnPropertyChanged();
            }
        }

        public float DeadZoneStickinessSecs
        {
            get
            {
                return _deadZoneStickinessSecs;
            }
            set
            {
                _deadZoneStickinessSecs = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// There is no setter, so the list is replaced only inside Validate. UpdateFeatureSettings
        /// skips this entry because the property cannot be written.
        /// </summary>
        public List<IDeadZone> DeadZones
        {
            get
            {
                return _deadZones;
            }
        }

        public Guid SupportedApplication {get; set;}

        /// <summary>
        /// Scans the class's own attributes for the DataContractAttribute and returns its Name,
        /// which here is "HidMapperSettings". It falls back to the class name only if no such
        /// attribute is found.
        /// </summary>
        public static string SerializationName
        {
            get
            {
                var type = typeof(InfiniteScreenHidSettings);
                foreach (var attribute in type.GetCustomAttributes(true))
                {
                    var dataContract = attribute as DataContractAttribute;
                    if (ObjectExtensions.IsNotNull(dataContract))
                    {
                        return dataContract.Name;
                    }
                }
                return type.Name;

            }
        }

        /// <summary>
        /// Asks the gradient object to reset itself in place, then restores the smoothing factor
        /// through its setter so that PropertyChanged fires for it.
        /// </summary>
        public void ResetGazeViewSensitivitySettingsToDefault()
        {
            GazeViewSensitivityGradient.ResetToDefault();
            GazeTrackingSmoothingFactor = _defaultGazeTrackingSmoothingFactor;
        }

        public void ResetHeadViewSensitivitySettingsToDefault()
        {
            HeadViewSensitivityGradient.ResetToDefault();
            HeadTrackingSmoothingFactor = _defaultHeadTrackingSmoothingFactor;
        }

        /// <summary>
        /// Stores the default as an explicit value, so the getter no longer uses its null fallback.
        /// </summary>
        public void ResetDeadZoneSettingsToDefault()
        {
            DeadZoneStopTime = _defaultDeadZoneStopTime;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These five fields carry no DataMember attribute, so data-contract serialization neither
        /// writes nor reads them.
        /// </summary>
        private DoubleValueRange _gazeViewYawRangeLimits;
        private DoubleValueRange _gazeViewPitchRangeLimits;
        private double _defaultGazeTrackingSmoothingFactor;
        private double _defaultHeadTrackingSmoothingFactor;
        private double _defaultDeadZoneStopTime;

        [DataMember(Name = "GazeViewYawRange")]
        private DoubleValueRange _gazeViewYawRange;
        [DataMember(Name = "GazeViewPitchRange")]
        private DoubleValueRange _gazeViewPitchRange;
        [DataMember(Name = "GazeViewYawMirrorLock")]
        private bool? _gazeViewYawMirrorLock;
        [DataMember(Name = "GazeViewPitchMirrorLock")]
        private bool? _gazeViewPitchMirrorLock;
        [DataMember(Name = "GazeViewMode")]
        private GazeViewMode _gazeViewMode;
        [DataMember(Name = "HeadViewMode")]
        private HeadViewMode _headViewMode;
        [DataMember(Name = "CameraInterpolationFactor")]
        private double _cameraInterpolationFactor;
        [DataMember(Name = "GazeViewSensitivityGradient")]
        private SensitivityGradient _gazeViewSensitivityGradient;
        [DataMember(Name = "GazeTrackingSmoothingFactor")]
        private double _gazeTrackingSmoothingFactor;
        [DataMember(Name = "HeadViewSensitivityGradient")]
        private SensitivityGradient _headViewSensitivityGradient;
        [DataMember(Name = "HeadTrackingSmoothingFactor")]
        private double _headTrackingSmoothingFactor;
        [DataMember(Name = "DeadZoneStickinessSecs")]
        private float _deadZoneStickinessSecs;
        [DataMember(Name = "DeadZones")]
        private List<IDeadZone> _deadZones;
        [DataMember(Name = "EnabledHotkeySettings")]
        private HotkeySettings _enabledHotkeySettings;
        [DataMember(Name = "EnabledHotkeyMode")]
        private EnableMode _enabledHotkeyMode;
        [DataMember(Name = "IsCenterViewOnDisableEnabled")]
        private bool _isCenterViewOnDisableEnabled;
        [DataMember(Name = "CenterViewHotkeySettings")]
        private HotkeySettings _centerViewHotkeySettings;

        /// <summary>
        /// Nullable so that "never set" can be told apart from 0.0. The getter falls back to
        /// _defaultDeadZoneStopTime while this is null.
        /// </summary>
        [DataMember(Name = "DeadZoneStopTime")]
        private double? _deadZoneStopTime;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Repeats the constructor's last two steps for objects built by a serializer, so that
        /// deserialized instances get the same missing-part filling, range checks and child change
        /// wiring.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Validate();
            this.RaiseOnAllChildPropertyChanged(OnPropertyChanged);
        }

        /// <summary>
        /// Fills in anything a constructor or saved data left null: the mirror locks default to
        /// true, and the dead-zone list and both hotkey objects get empty or unassigned instances.
        /// It then pulls the stop times into the range 0 to 3 seconds. The method is idempotent, so
        /// running it after deserialization does no harm.
        /// </summary>
        private void Validate()
        {
            if (ObjectExtensions.IsNull(GazeViewYawMirrorLock))
            {
                GazeViewYawMirrorLock = true;
            }
            if (ObjectExtensions.IsNull(GazeViewPitchMirrorLock))
            {
                GazeViewPitchMirrorLock = true;
            }
            if (_deadZones == null)
            {
                _deadZones = new List<IDeadZone>();
            }
            if (_enabledHotkeySettings == null)
            {
                _enabledHotkeySettings = new UnassignedHotkeySettings();
            }
            if (_centerViewHotkeySettings == null)
            {
                _centerViewHotkeySettings = new UnassignedHotkeySettings();
            }

            // The default is checked first so the stop time can never fall back to an out-of-range
            // default. For example, a default of 5.0 becomes 0.0, and then a stop time of 4.0 is
            // replaced by that 0.0.
            if (_defaultDeadZoneStopTime < 0.0 || _defaultDeadZoneStopTime > 3.0)
            {
                _defaultDeadZoneStopTime = 0.0;
            }

            // A null stop time is left alone here, because a comparison with a null nullable
            // double is false. The getter's fallback then handles it.
            if (_deadZoneStopTime < 0.0 || _deadZoneStopTime > 3.0)
            {
                _deadZoneStopTime = _defaultDeadZoneStopTime;
            }
        }

        /// <summary>
        /// Reads through the public getters, so null ranges are replaced by their fallbacks and
        /// DeadZoneStopTime reports the default when unset. Reference-type entries hold the live
        /// objects, so editing a returned range or gradient edits these settings.
        /// </summary>
        public Dictionary<string, object> FeatureSettingsAsDictionary()
        {
            return new Dictionary<string, object>
            {
                {nameof(GazeViewYawRange), GazeViewYawRange},
                {nameof(GazeViewPitchRange), GazeViewPitchRange},
                {nameof(GazeViewYawMirrorLock), GazeViewYawMirrorLock},
                {nameof(GazeViewPitchMirrorLock), GazeViewPitchMirrorLock},
                {nameof(HeadViewMode), HeadViewMode},
                {nameof(GazeViewMode), GazeViewMode},
                {nameof(CameraInterpolationFactor), CameraInterpolationFactor},
                {nameof(GazeViewSensitivityGradient), GazeViewSensitivityGradient},
                {nameof(GazeTrackingSmoothingFactor), GazeTrackingSmoothingFactor},
                {nameof(HeadViewSensitivityGradient), HeadViewSensitivityGradient},
                {nameof(HeadTrackingSmoothingFactor), HeadTrackingSmoothingFactor},
                {nameof(DeadZoneStickinessSecs), DeadZoneStickinessSecs},
                {nameof(DeadZones), DeadZones},
                {nameof(DeadZoneStopTime), DeadZoneStopTime},
                {nameof(EnabledHotkeySettings), EnabledHotkeySettings},
                {nameof(EnabledHotkeyMode), EnabledHotkeyMode},
                {nameof(IsCenterViewOnDisableEnabled), IsCenterViewOnDisableEnabled},
                {nameof(CenterViewHotkeySettings), CenterViewHotkeySettings}
            };
        }

        /// <summary>
        /// Applies saved values by property name. Values read back from JSON come as JSON tokens
        /// or plain numbers and strings and are converted to the property's type; objects already
        /// held (ranges, gradients) take the saved values in place. Read-only entries are skipped.
        /// </summary>
        public void UpdateFeatureSettings(Dictionary<string, object> settings)
        {
            var serializer = new JsonSerializer();
            foreach (var setting in settings)
            {
                // GetProperty finds public properties by exact name. Unknown keys, read-only
                // properties such as DeadZones and SerializationName, and null values are skipped,
                // so a saved null never clears a property.
                var property = GetType().GetProperty(setting.Key);
                if (property == null || !property.CanWrite || setting.Value == null)
                {
                    continue;
                }

                // Plain values are wrapped in a token so both paths below can go through the same
                // Json.NET conversion. For example, a long 3 from parsed JSON becomes a token that
                // can then be turned into the float DeadZoneStickinessSecs.
                var token = setting.Value as JToken ?? JToken.FromObject(setting.Value);
                var currentValue = property.GetValue(this);
                // A JSON object aimed at a concrete class property that already holds an instance
                // is merged into that instance. Value types, abstract types and null current
                // values get a freshly converted object instead.
                if (token is JObject && currentValue != null && !property.PropertyType.IsAbstract && !property.PropertyType.IsValueType)
                {
                    serializer.Populate(token.CreateReader(), currentValue);
                    // Assigning back the same instance runs the setter, so PropertyChanged fires
                    // even though the object was changed in place.
                    property.SetValue(this, currentValue);
                }
                else
                {
                    // Converts the token to the property's declared type. For example, an integer
                    // token for EnabledHotkeyMode becomes the matching enum value. A failed
                    // conversion throws out of the loop and leaves the remaining entries
                    // unapplied.
                    property.SetValue(this, token.ToObject(property.PropertyType, serializer));
                }
            }
        }

        private T GetFeatureSavedSettingValueByName<T>(KeyValuePair<string, object> o, string name)
        {
            // Casts the entry's value to a JObject and reads the named member as T. A value that
            // is not a JObject throws InvalidCastException.
            return ((JObject)o.Value)[name].Value<T>();
        }
    }
}
