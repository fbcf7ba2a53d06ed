/*
 * Wraps an interact-at-gaze feature for display, adding only its localized description text to the
 * shared feature view model behaviour.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using GameHub.Domain.Features;
    using GameHub.Domain.Interfaces;
    using Properties;

    public class InteractAtGazeFeatureViewModel : FeatureBaseViewModel
    {
        public InteractAtGazeFeatureViewModel(IFeature feature) : base(feature)
        {
        }

        public override string FeatureDescription => Resources.InteractAtGazeDescription;
    }
}
