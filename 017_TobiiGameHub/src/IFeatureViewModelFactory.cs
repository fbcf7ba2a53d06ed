/*
 * Builds the FeatureBaseViewModel that presents a given IFeature.
 */
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.ViewModels.Features;

namespace Tobii.GameHub
{
    public interface IFeatureViewModelFactory
    {
        FeatureBaseViewModel Create(IFeature feature);
    }
}
