/*
 * Exposes a misc feature's click time, crosshair and gaze-aware settings for binding. The Show
 * flags test VisibleSettings each time they are read. Each editable property reads and writes the
 * feature directly with no local copy, and raises change notification after the write.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using System.Linq;
    using GameHub.Domain.Features;
    using GameHub.Domain.Interfaces;

    public class MiscFeatureViewModel : FeatureBaseViewModel
    {
        private readonly MiscFeature _feature;

        /// <summary>
        /// Each flag is true only when its exact setting name appears in the feature's
        /// VisibleSettings.
        /// </summary>
        public bool ShowClickTime => _feature.VisibleSettings.Contains("ClickTime");
        public bool ShowCrosshairEnabled => _feature.VisibleSettings.Contains("CrosshairEnabled");
        public bool ShowGazeAwareEnabled => _feature.VisibleSettings.Contains("GazeAwareEnabled");

        public double ClickTime
        {
            get { return _feature.ClickTime; }
            set
            {
                // The value is written to the feature before the notification is raised, so
                // bindings that re-read the getter see the stored value.
                _feature.ClickTime = value;
                NotifyOfPropertyChange(() => ClickTime);
            }
        }

        public bool CrosshairEnabled
        {
            get { return _feature.CrosshairEnabled; }
            set
            {
                _feature.CrosshairEnabled = value;
                NotifyOfPropertyChange(() => CrosshairEnabled);
            }
        }

        public bool GazeAwareEnabled
        {
            get { return _feature.GazeAwareEnabled; }
            set
            {
                _feature.GazeAwareEnabled = value;
                NotifyOfPropertyChange(() => GazeAwareEnabled);
            }
        }

        public MiscFeatureViewModel(MiscFeature feature)
            : base(feature)
        {
            _feature = feature;
        }
    }
}
