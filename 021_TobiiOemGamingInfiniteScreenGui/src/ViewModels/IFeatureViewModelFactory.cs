/*
 * Contract that builds a FeatureBaseViewModel for a given IFeature.
 */
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    public interface IFeatureViewModelFactory
    {
        FeatureBaseViewModel Create(IFeature feature);
    }
}
