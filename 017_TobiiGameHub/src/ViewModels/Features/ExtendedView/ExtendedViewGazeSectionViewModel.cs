/*
 * Edits whether gaze drives the extended view and how responsive it is, and hosts the gaze-limits
 * section as an always-active child. Property changes in the child are re-raised here under the
 * same names. Reset and Refresh cascade into the child so the whole gaze area reverts or re-reads
 * together.
 */
using System.ComponentModel;
using Caliburn.Micro;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels.Features.ExtendedView
{
    public class ExtendedViewGazeSectionViewModel : Conductor<IScreen>.Collection.AllActive
    {
        private readonly ExtendedViewFeature _feature;

        public ExtendedViewGazeSectionViewModel(ExtendedViewFeature feature)
        {
            _feature = feature;
            GazeLimitsSection = new ExtendedViewGazeLimitsSectionViewModel(feature);
            GazeLimitsSection.PropertyChanged += RelayPropertyChanged;

            Items.Add(GazeLimitsSection);
        }

        public ExtendedViewGazeLimitsSectionViewModel GazeLimitsSection { get; }

        public bool IsGazeEnabled
        {
            get => _feature.Settings.IsGazeEnabled;
            set
            {
                if (value == _feature.Settings.IsGazeEnabled) return;

                _feature.UpdateSettings(s => s with { IsGazeEnabled = value });
                NotifyOfPropertyChange(nameof(IsGazeEnabled));
            }
        }

        public float GazeResponsiveness
        {
            get => _feature.Settings.GazeResponsiveness;
            set
            {
                if (value == _feature.Settings.GazeResponsiveness) return;

                _feature.UpdateSettings(s => s with { GazeResponsiveness = value });
                NotifyOfPropertyChange(nameof(GazeResponsiveness));
                // The tooltip is derived from the responsiveness, so it needs its own
                // notification; for example, 0.5 is formatted with F2 as 0.50 under the current
                // culture and inserted into the resource string.
                NotifyOfPropertyChange(nameof(GazeResponsivenessTooltip));
            }
        }

        public string GazeResponsivenessTooltip => string.Format(Resources.ResponsivenessTooltip, GazeResponsiveness.ToString("F2"));

        public void Reset()
        {
            // Restores only the two gaze fields here; the limits section resets its own fields in
            // a second update.
            _feature.UpdateSettings(s => s with { IsGazeEnabled = _feature.Configuration.DefaultSettings.IsGazeEnabled, GazeResponsiveness = _feature.Configuration.DefaultSettings.GazeResponsiveness });
            GazeLimitsSection.Reset();
            // Refreshes after both updates so bindings on this section and its child re-read the
            // defaults.
            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();
            GazeLimitsSection.Refresh();
        }

        private void RelayPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(e.PropertyName);
        }
    }
}
