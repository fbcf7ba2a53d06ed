/*
 * Presents an aim-at-gaze feature, adding only a localized description from the application
 * resources to what the base view model shows.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
    using Gui.Properties;

    public class AimAtGazeFeatureViewModel : FeatureBaseViewModel
    {
        public AimAtGazeFeatureViewModel(IFeature feature) : base(feature)
        {
        }

        public override string FeatureDescription => Resources.AimAtGazeDescription;
    }
}
