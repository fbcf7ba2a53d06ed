/*
 * Base view model for one feature: it shows the feature's name and on/off state and forwards
 * toggles to the feature itself.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using Caliburn.Micro;

    using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;

    public class FeatureBaseViewModel : Screen
    {
        private readonly IFeature _feature;

        /// <summary>
        /// A null feature name is shown as an empty string.
        /// </summary>
        public string FeatureName => _feature.Name ?? string.Empty;

        public virtual string FeatureDescription => string.Empty;

        /// <summary>
        /// The getter reads IsEnabled back from the feature, so the displayed state follows it; the
        /// setter calls Enable or Disable even when the value has not changed.
        /// </summary>
        public bool Enabled
        {
            get { return _feature.IsEnabled; }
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

                NotifyOfPropertyChange("Enabled");
            }
        }

        public FeatureBaseViewModel(IFeature feature)
        {
            _feature = feature;
        }
    }
}
