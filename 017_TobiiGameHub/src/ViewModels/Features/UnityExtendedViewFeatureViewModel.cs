/*
 * Exposes three view-tuning values of a UnityExtendedViewFeature as bindable doubles: gaze view
 * responsiveness, minimum gaze extension angle in degrees and head view sensitivity scale. Each
 * getter and setter passes straight through to the feature with no clamping or validation here.
 * Each setter notifies only its own property.
 */
using System.Windows.Ink;
using Caliburn.Micro;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Domain.UnityFeatures;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels.Features
{
    public class UnityExtendedViewFeatureViewModel : FeatureBaseViewModel
    {
	    private readonly UnityExtendedViewFeature _feature;

        public UnityExtendedViewFeatureViewModel(UnityExtendedViewFeature feature) : base(feature)
        {
	        _feature = feature;
        }

        public double GazeViewResponsiveness
        {
	        get => _feature.GazeViewResponsiveness;

	        set
	        {
		        _feature.GazeViewResponsiveness = value;
		        NotifyOfPropertyChange();
	        }
        }

        public double GazeViewMinimumExtensionAngleDegrees
        {
	        get => _feature.GazeViewMinimumExtensionAngleDegrees;

	        set
	        {
		        // The value stays in degrees; no unit conversion happens between view and feature.
		        _feature.GazeViewMinimumExtensionAngleDegrees = value;
		        NotifyOfPropertyChange();
	        }
        }

        public double HeadViewSensitivityScale
        {
	        get => _feature.HeadViewSensitivityScale;

	        set
	        {
		        _feature.HeadViewSensitivityScale = value;
		        NotifyOfPropertyChange();
	        }
        }
    }
}
