/*
 * Maps a feature object to the view model that edits it. The constructor fills a table keyed by
 * concrete feature type, and its entries close over the injected gradient factory, hotkey spawner,
 * UI pauser and tracker. Create looks up the feature's runtime type, then its direct base type,
 * and otherwise returns a plain FeatureBaseViewModel. MappedTypes exposes the table's keys.
 */
using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.Common.Input.Hotkeys;
using Tobii.Oem.Gaming.GameHub.Domain.Features;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features;
using Tobii.Oem.Gaming.Common;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    public class FeatureViewModelFactory : IFeatureViewModelFactory
    {
        private readonly IDictionary<Type, Func<IFeature, FeatureBaseViewModel>> _factory;
        

        public FeatureBaseViewModel Create(IFeature feature)
        {
            // A null feature throws NullReferenceException here.
            var type = feature.GetType();
            if (_factory.ContainsKey(type))
            {
                return _factory[type](feature);
            }
            // Only one level of inheritance is checked, so a class two levels below a mapped type
            // gets the generic view model. Entries that cast o to the mapped type still succeed
            // for a direct subclass.
            if (_factory.ContainsKey(type.BaseType))
            {
                return _factory[type.BaseType](feature);
            }

            // Unmapped features still get a view model rather than null.
            return new FeatureBaseViewModel(feature);
        }

        public IEnumerable<Type> MappedTypes { get { return _factory.Keys; } }

        public FeatureViewModelFactory(Func<SensitivityGradient, SensitivityGradientViewModel> sensitivityGradientViewModelFactory, IHotkeySpawner hotkeySpawner, IUIPauser uiPauser, TobiiTracker tracker)
        {
            // Each entry builds a new view model on every call, so Create never returns a shared
            // instance.
            _factory = new Dictionary<Type, Func<IFeature, FeatureBaseViewModel>>
            {
                { typeof(AimAtGazeFeature), o => new AimAtGazeFeatureViewModel(o)},
                { typeof(CleanUiFeature), o => new CleanUiFeatureViewModel(o)},
                { typeof(DwellFeature), o => new DwellFeatureViewModel((DwellFeature)o)},
                { typeof(ExtendedViewFeature), o => new ExtendedViewFeatureViewModel((ExtendedViewFeature)o, tracker)},
                { typeof(FireAtGazeFeature), o => new FireAtGazeFeatureViewModel(o)},
                { typeof(HighlightAtGazeFeature), o => new HighlightAtGazeFeatureViewModel(o)},
                { typeof(InteractAtGazeFeature), o => new InteractAtGazeFeatureViewModel(o)},
                { typeof(KeyboardLightFeature), o => new KeyboardLightFeatureViewModel(o)},
                { typeof(KeyboardMappingFeature), o => new KeyboardMappingFeatureViewModel((KeyboardMappingFeature)o, hotkeySpawner, uiPauser)},
                { typeof(MiscFeature), o => new MiscFeatureViewModel((MiscFeature)o)},
                { typeof(RadialMenusFeature), o => new RadialMenusFeatureViewModel(o)},
                { typeof(InfiniteScreenHidFeature), o => new InfiniteScreenHidFeatureViewModel((InfiniteScreenHidFeature)o, sensitivityGradientViewModelFactory, hotkeySpawner, uiPauser)}
            };
        }
    }
}
