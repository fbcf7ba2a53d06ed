/*
 * Presents a clean-UI feature, adding only a localized description from the application resources
 * to what the base view model shows.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
    using Gui.Properties;

    public class CleanUiFeatureViewModel : FeatureBaseViewModel
    {
        public override string FeatureDescription => Resources.CleanUiDescription;

        public CleanUiFeatureViewModel(IFeature feature)
            : base(feature) { }
    }    
}
