/*
 * Adds a hotkey editor for the feature's Center key, rebuilt from the feature at construction and
 * after each commit; a chosen key is written back to Center through the callback.
 */
using Caliburn.Micro;
using Tobii.GameHub.Domain.UnityFeatures;
using Tobii.GameHub.Infrastructure;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels.Features
{
    public class UnityCenterAtGazeFeatureViewModel : FeatureBaseViewModel
    {
	    private readonly UnityCenterAtGazeFeature _feature;
        private readonly IEventAggregator _eventAggregator;

        public UnityCenterAtGazeFeatureViewModel(UnityCenterAtGazeFeature feature, IEventAggregator eventAggregator) : base(feature)
        {
            _eventAggregator = eventAggregator;
            _feature = feature;

            // Both fields must already be set here, because this call builds the first
            // HotkeySetting.
            OnFeatureCommitted();
        }

        public HotkeySettingsViewModel HotkeySetting { get; private set; }

        /// <summary>
        /// Sealed because the constructor calls it; base Refresh then announces the new
        /// HotkeySetting.
        /// </summary>
        protected sealed override void OnFeatureCommitted()
        {
            HotkeySetting = new HotkeySettingsViewModel(
                _feature.Center,
                key => { _feature.Center = key; },
                _eventAggregator)
            {
                Description = Resources.ZoomAtGazeWhenPressed
            };

            base.OnFeatureCommitted();
        }
    }
}
