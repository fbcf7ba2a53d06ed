/*
 * Presents a fire-at-gaze feature, adding only a localized description from the application
 * resources to what the base view model shows.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
    using Properties;

    public class FireAtGazeFeatureViewModel : FeatureBaseViewModel
    {
        public FireAtGazeFeatureViewModel(IFeature feature) : base(feature)
        {
        }

        public override string FeatureDescription => Resources.FireAtGazeDescription;
    }
}
