/*
 * Maps a feature to its view model by checking concrete feature types in a fixed order. The first
 * match wins, and any other feature gets a plain base view model. Only the center-at-gaze view
 * model and the non-Unity extended-view view model receive the shared event aggregator.
 */
using Caliburn.Micro;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Domain.UnityFeatures;
using Tobii.GameHub.ViewModels.Features;
using Tobii.GameHub.ViewModels.Features.ExtendedView;

namespace Tobii.GameHub
{
  public class FeatureViewModelFactory : IFeatureViewModelFactory
  {
    private readonly IEventAggregator _eventAggregator;

    public FeatureViewModelFactory(IEventAggregator eventAggregator)
    {
      _eventAggregator = eventAggregator;
    }

    public FeatureBaseViewModel Create(IFeature feature)
    {
      if (feature is UnityCenterAtGazeFeature unityCenterAtGazeFeature) return new UnityCenterAtGazeFeatureViewModel(unityCenterAtGazeFeature, _eventAggregator);
      if (feature is UnityExtendedViewFeature unityExtendedViewFeature) return new UnityExtendedViewFeatureViewModel(unityExtendedViewFeature);
      if (feature is ExtendedViewFeature extendedViewFeature) return new ExtendedViewFeatureViewModel(extendedViewFeature, _eventAggregator);
      if (feature is ThirdPersonCameraFeature thirdPersonCameraFeature) return new ThirdPersonCameraFeatureViewModel(thirdPersonCameraFeature);

      return new FeatureBaseViewModel(feature);
    }
  }
}
