/*
 * Edits the gaze yaw and pitch limits and the pitch-mirroring flag of the extended-view feature.
 * Getters read the feature's current settings, while the allowed ranges come from its
 * configuration. Setters skip unchanged values; otherwise they replace the settings with a
 * with-expression copy and raise one notification for that property.
 */
using Caliburn.Micro;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.ViewModels.Features.ExtendedView
{
    public class ExtendedViewGazeLimitsSectionViewModel : Screen
    {
        private readonly ExtendedViewFeature _feature;

        public ExtendedViewGazeLimitsSectionViewModel(ExtendedViewFeature feature)
        {
            _feature = feature;
        }

        /// <summary>
        /// Read from the configuration, which none of the setters here touch, while the limit
        /// values below come from the settings.
        /// </summary>
        public FloatRange GazeYawLimitRange => _feature.Configuration.GazeYawLimitRange;
        public FloatRange GazePitchLimitRange => _feature.Configuration.GazePitchLimitRange;

        public float GazeYawLimit
        {
            get => _feature.Settings.GazeYawLimit;
            set
            {
                // Uses an exact float comparison: a value equal to the stored one, such as a
                // slider landing again on 20.0, causes no update or notification.
                if (value == _feature.Settings.GazeYawLimit) return;

                _feature.UpdateSettings(s => s with { GazeYawLimit = value });
                NotifyOfPropertyChange(nameof(GazeYawLimit));
            }
        }

        public float GazePitchUpLimit
        {
            get => _feature.Settings.GazePitchUpLimit;
            set
            {
                if (value == _feature.Settings.GazePitchUpLimit) return;

                _feature.UpdateSettings(s => s with { GazePitchUpLimit = value });
                NotifyOfPropertyChange(nameof(GazePitchUpLimit));
            }
        }

        public float GazePitchDownLimit
        {
            get => _feature.Settings.GazePitchDownLimit;
            set
            {
                if (value == _feature.Settings.GazePitchDownLimit) return;

                _feature.UpdateSettings(s => s with { GazePitchDownLimit = value });
                NotifyOfPropertyChange(nameof(GazePitchDownLimit));
            }
        }

        public bool GazePitchMirrored
        {
            get => _feature.Settings.GazePitchMirrored;
            set
            {
                if (value == _feature.Settings.GazePitchMirrored) return;

                _feature.UpdateSettings(s => s with { GazePitchMirrored = value });
                NotifyOfPropertyChange(nameof(GazePitchMirrored));
            }
        }

        public void Reset()
        {
            // Sets all four limit fields to the configuration defaults in a single update; the
            // with-copy keeps every other settings field as it was.
            _feature.UpdateSettings(s => s with
            {
                GazeYawLimit = _feature.Configuration.DefaultSettings.GazeYawLimit,
                GazePitchUpLimit = _feature.Configuration.DefaultSettings.GazePitchUpLimit,
                GazePitchDownLimit = _feature.Configuration.DefaultSettings.GazePitchDownLimit,
                GazePitchMirrored = _feature.Configuration.DefaultSettings.GazePitchMirrored
            });

            // No per-property notifications are raised above, so Refresh makes the bindings
            // re-read every property.
            Refresh();
        }
    }
}
