/*
 * Wraps one IFeature for binding: the title and description are resource strings keyed by the
 * feature's Id, and Enabled switches the feature on or off. Only while active does it listen to
 * the feature's Committed event, refreshing every bound property on each commit; subclasses extend
 * OnFeatureCommitted.
 */
using Caliburn.Micro;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels.Features
{
    public class FeatureBaseViewModel : Conductor<IScreen>.Collection.AllActive
    {
        private readonly IFeature _feature;

        public FeatureBaseViewModel(IFeature feature)
        {
            _feature = feature;
        }

        /// <summary>
        /// Reads Id + "Title", e.g. "FooTitle" for Id "Foo"; a missing key gives null, so the Id
        /// itself is shown.
        /// </summary>
        public string FeatureTitle => Resources.ResourceManager.GetString(_feature.Id + "Title") ?? _feature.Id;
        public string FeatureDescription => Resources.ResourceManager.GetString(_feature.Id + "Description");
        public bool Enabled
        {
            get => _feature.IsEnabled;
            set
            {
                if (value)
                {
                    _feature.Enable();
                }
                else
                {
                    _feature.Disable();
                }

                NotifyOfPropertyChange();
            }
        }

        public bool FeatureRequiresGaze => _feature.RequiresGaze;


        protected override void OnActivate()
        {
            base.OnActivate();
            // Calling Refresh right after subscribing catches up on changes made while the screen
            // was inactive.
            _feature.Committed += OnFeatureCommitted;
			Refresh();
        }

        protected override void OnDeactivate(bool close)
        {
            _feature.Committed -= OnFeatureCommitted;
            base.OnDeactivate(close);
        }

        protected virtual void OnFeatureCommitted()
        {
            Refresh();
        }    }
}
