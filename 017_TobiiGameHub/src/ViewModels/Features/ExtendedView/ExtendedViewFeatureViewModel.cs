/*
 * Builds the extended-view feature page from three section view models that share one feature
 * object: gaze, head and controls. Each section's property-change events are re-raised on this
 * view model under the same property name. Refresh updates this object first and then every
 * section, so all bindings re-read the current settings.
 */
using System.ComponentModel;
using Caliburn.Micro;
using Tobii.GameHub.Domain.SupportedHid;

namespace Tobii.GameHub.ViewModels.Features.ExtendedView
{
    public class ExtendedViewFeatureViewModel : FeatureBaseViewModel
    {
        public ExtendedViewFeatureViewModel(ExtendedViewFeature feature, IEventAggregator eventAggregator)
            : base(feature)
        {
            GazeSection = new ExtendedViewGazeSectionViewModel(feature);
            HeadSection = new ExtendedViewHeadSectionViewModel(feature);
            ControlsSection = new ExtendedViewControlsSectionViewModel(feature, eventAggregator);

            // Relaying lets bindings made against this view model react to changes that happen
            // inside a section.
            GazeSection.PropertyChanged += RelayPropertyChanged;
            HeadSection.PropertyChanged += RelayPropertyChanged;
            ControlsSection.PropertyChanged += RelayPropertyChanged;

            Items.Add(GazeSection);
            Items.Add(HeadSection);
            Items.Add(ControlsSection);
        }

        public ExtendedViewGazeSectionViewModel GazeSection { get; }
        public ExtendedViewHeadSectionViewModel HeadSection { get; }
        public ExtendedViewControlsSectionViewModel ControlsSection { get; }

        public override void Refresh()
        {
            base.Refresh();
            GazeSection.Refresh();
            HeadSection.Refresh();
            ControlsSection.Refresh();
        }

        private void RelayPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(e.PropertyName);
        }
    }
}
