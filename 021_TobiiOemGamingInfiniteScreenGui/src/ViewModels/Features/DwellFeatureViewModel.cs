/*
 * Exposes a dwell feature's Delay and Time values for binding. Each setter writes straight into
 * the feature and then raises its change notification, and each getter reads back from the
 * feature, so the feature object holds the values.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using Tobii.Oem.Gaming.GameHub.Domain.Features;

    public class DwellFeatureViewModel : FeatureBaseViewModel
    {
        /// <summary>
        /// Typed reference kept next to the base class's private IFeature so the dwell-specific
        /// values can be reached.
        /// </summary>
        private readonly DwellFeature _feature;

        public double Delay
        {
            get { return _feature.Delay; }
            set
            {
                _feature.Delay = value;
                NotifyOfPropertyChange("Delay");
            }
        }

        public double Time
        {
            get { return _feature.Time; }
            set
            {
                _feature.Time = value;
                NotifyOfPropertyChange("Time");
            }
        }

        public DwellFeatureViewModel(DwellFeature feature)
            : base(feature)
        {
            _feature = feature;
        }
    }
}
