/*
 * Wraps a radial menus feature for display, adding only its localized description text to the
 * shared feature view model behaviour.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using GameHub.Domain.Features;
    using GameHub.Domain.Interfaces;
    using Properties;

    public class RadialMenusFeatureViewModel : FeatureBaseViewModel
    {
        public RadialMenusFeatureViewModel(IFeature feature)
            : base(feature)
        {
        }

        public override string FeatureDescription => Resources.RadialMenuDescription;
    }
}
