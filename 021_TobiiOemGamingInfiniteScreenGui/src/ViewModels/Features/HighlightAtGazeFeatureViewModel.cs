/*
 * Presents a highlight-at-gaze feature with the base behaviour unchanged, so its description stays
 * empty.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;

    public class HighlightAtGazeFeatureViewModel : FeatureBaseViewModel
    {
        public HighlightAtGazeFeatureViewModel(IFeature feature)
            : base(feature)
        {
        }
    }
}
