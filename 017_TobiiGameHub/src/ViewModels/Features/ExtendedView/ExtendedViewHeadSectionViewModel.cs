/*
 * Screen for the head-tracking settings of the extended view feature. It holds a rotation child
 * section and, when supported, a position child section as active items of a conductor. Its own
 * two toggles read the feature's current settings and write through UpdateSettings with a copied
 * record. Child property changes are re-raised on this screen. Reset restores the defaults and
 * then refreshes this screen and its children.
 */
using Caliburn.Micro;
using System.ComponentModel;
using Tobii.GameHub.Domain.SupportedHid;

namespace Tobii.GameHub.ViewModels.Features.ExtendedView
{
    public class ExtendedViewHeadSectionViewModel : Conductor<IScreen>.Collection.AllActive
    {
        /// <summary>
        /// The same feature instance is passed to the child sections, so all of them read and
        /// update one shared settings object.
        /// </summary>
        private readonly ExtendedViewFeature _feature;

        public ExtendedViewHeadSectionViewModel(ExtendedViewFeature feature)
        {
            _feature = feature;

            Items.Add(HeadRotationSection = new ExtendedViewHeadRotationSectionViewModel(feature));
            HeadRotationSection.PropertyChanged += RelayPropertyChanged;

            // Support is checked only once, in the constructor. When it is false,
            // HeadPositionSection stays null, which is why later calls use ?.
            if (IsHeadPositionSupported)
            {
                Items.Add(HeadPositionSection = new ExtendedViewHeadPositionSectionViewModel(feature));
                HeadPositionSection.PropertyChanged += RelayPropertyChanged;
            }
        }

        public bool IsHeadPositionSupported => _feature.Configuration.SupportsHeadPosition;

        public ExtendedViewHeadRotationSectionViewModel HeadRotationSection { get; }

        public ExtendedViewHeadPositionSectionViewModel HeadPositionSection { get; }

        public bool IsHeadEnabled
        {
            get => _feature.Settings.IsHeadEnabled;
            set
            {
                // The guard skips both the settings update and the change notification when the
                // value is unchanged.
                if (value != _feature.Settings.IsHeadEnabled)
                {
                    // The record's with expression copies the current settings with only this flag
                    // replaced.
                    _feature.UpdateSettings(s => s with { IsHeadEnabled = value });
                    // With no argument, Caliburn takes the property name from the calling member.
                    NotifyOfPropertyChange();
                }
            }
        }

        public bool IsHeadAutoCenterEnabled
        {
            get => _feature.Settings.IsHeadAutoCenterEnabled;
            set
            {
                if (value != _feature.Settings.IsHeadAutoCenterEnabled)
                {
                    _feature.UpdateSettings(s => s with { IsHeadAutoCenterEnabled = value });
                    NotifyOfPropertyChange();
                }
            }
        }

        public void Reset()
        {
            // Only the two flags owned here are restored from the configured defaults, and each
            // child resets its own settings.
            _feature.UpdateSettings(s => s with
            {
                IsHeadEnabled = _feature.Configuration.DefaultSettings.IsHeadEnabled,
                IsHeadAutoCenterEnabled = _feature.Configuration.DefaultSettings.IsHeadAutoCenterEnabled
            });

            HeadRotationSection.Reset();
            HeadPositionSection?.Reset();
            // Refresh raises a change for every property, so bindings re-read the restored values.
            // Through the override below, it also reaches both children.
            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();
            HeadRotationSection.Refresh();
            HeadPositionSection?.Refresh();
        }

        private void RelayPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The child's property name is raised unchanged on this screen, so a binding here to a
            // property with the same name updates too.
            NotifyOfPropertyChange(e.PropertyName);
        }
    }
}
