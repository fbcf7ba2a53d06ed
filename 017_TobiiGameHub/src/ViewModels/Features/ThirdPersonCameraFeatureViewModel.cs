/*
 * Exposes the third-person camera settings of a ThirdPersonCameraFeature as bindable properties.
 * Each getter and setter reads or writes the feature's Settings object directly and raises its own
 * change notification. Reset restores the settings' defaults and refreshes the whole view.
 */
using Caliburn.Micro;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Domain.UnityFeatures;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels.Features
{
    public class ThirdPersonCameraFeatureViewModel : FeatureBaseViewModel
    {
	    private readonly ThirdPersonCameraFeature _feature;

        public ThirdPersonCameraFeatureViewModel(ThirdPersonCameraFeature feature) : base(feature)
        {
	        _feature = feature;
        }

        /// <summary>
        /// Reads the camera setting flag, not the feature-level Enabled from the base class; the
        /// two are independent.
        /// </summary>
        public bool IsEnabled
        {
	        get => _feature.Settings.IsThirdPersonCameraEnabled;
	        set
	        {
		        _feature.Settings.IsThirdPersonCameraEnabled = value;
		        NotifyOfPropertyChange();
	        }
		}


        public bool IsOrbital
        {
	        get => _feature.Settings.IsThirdPersonCameraOrbital;
	        set
	        {
		        _feature.Settings.IsThirdPersonCameraOrbital = value;
		        NotifyOfPropertyChange();
	        }
		}

        public float Distance
        {
	        get => _feature.Settings.ThirdPersonCameraDistance;

	        set
	        {
		        _feature.Settings.ThirdPersonCameraDistance = value;
		        NotifyOfPropertyChange();
		        // DistanceTooltip is derived from Distance, so it must be notified too or the
		        // tooltip keeps the old value.
		        NotifyOfPropertyChange("DistanceTooltip");
	        }
        }

        /// <summary>
        /// Formats with two decimals, e.g. 2.5 becomes "2.50" before insertion into the resource
        /// text.
        /// </summary>
        public string DistanceTooltip => string.Format(Resources.DistanceMetersTooltip, Distance.ToString("F2"));

        public bool IsRollEnabled
        {
	        get => _feature.Settings.IsThirdPersonCameraRollEnabled;
	        set
	        {
		        _feature.Settings.IsThirdPersonCameraRollEnabled = value;
		        NotifyOfPropertyChange();
	        }
		}

        public bool IsHeadPositionEnabled
        {
	        get => _feature.Settings.IsThirdPersonCameraHeadPositionEnabled;
	        set
	        {
		        _feature.Settings.IsThirdPersonCameraHeadPositionEnabled = value;
		        NotifyOfPropertyChange();
	        }
		}

        public void Reset()
        {
	        _feature.Settings.SetDefaults();
	        // SetDefaults bypasses the setters, so only a full Refresh updates the bound controls.
	        Refresh();
        }
        public HotkeySettings HotkeySettings { get; }
    }
}
