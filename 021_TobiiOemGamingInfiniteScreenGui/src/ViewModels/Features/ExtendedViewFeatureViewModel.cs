/*
 * Exposes an extended-view feature's gaze and head tuning values for binding, and reports whether
 * the connected tracker supports head pose. Each numeric setter writes into the feature and then
 * raises its change notification, and each getter reads back from the feature, so the feature is
 * where the values live.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using Tobii.Oem.Gaming.GameHub.Domain.Features;
    using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;

  public  class ExtendedViewFeatureViewModel : FeatureBaseViewModel
    {
        /// <summary>
        /// Typed reference kept because the base class stores the feature only as a private
        /// IFeature.
        /// </summary>
        private readonly ExtendedViewFeature _feature;
        private readonly TobiiTracker _tracker;

        public ExtendedViewFeatureViewModel(ExtendedViewFeature feature, TobiiTracker tracker)
            : base(feature)
        {
            _feature = feature;
            _tracker = tracker;
        }


        public double GazeViewResponsiveness
        {
            get { return _feature.GazeViewResponsiveness; }
            set
            {
                _feature.GazeViewResponsiveness = value;
                NotifyOfPropertyChange("GazeViewResponsiveness");
            }
        }

        public double GazeViewMinimumExtensionAngleDegrees
        {
            get { return _feature.GazeViewMinimumExtensionAngleDegrees; }
            set
            {
                _feature.GazeViewMinimumExtensionAngleDegrees = value;
                NotifyOfPropertyChange("GazeViewMinimumExtensionAngleDegrees");
            }
        }

        /// <summary>
        /// Read from the tracker's device info on every get and never announced as changed, so a
        /// binding sees the value current when it reads.
        /// </summary>
        public bool IsHeadPoseSupportedByTracker => _tracker.DeviceInfo.IsHeadPoseSupported;

        public double HeadViewSensitivityScale
        {
            get { return _feature.HeadViewSensitivityScale; }
            set
            {
                _feature.HeadViewSensitivityScale = value;
                NotifyOfPropertyChange("HeadViewSensitivityScale");
            }
        }
    }
}
