/*
 * Reflection helpers that list feature types and view model types, so tests can loop over every
 * one of them. Feature types come from the assembly holding InfiniteScreenHidFeature and the
 * assembly holding CleanUiFeature. View models come from the assembly holding FeatureViewModel and
 * are matched by name suffix. The feature view model list is further limited to namespaces ending
 * in "Features".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tobii.Oem.Gaming.GameHub.Domain.Features;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    internal static class All
    {
        /// <summary>
        /// All available features
        /// </summary>
        public static IList<Type> FeatureTypes()
        {
            // IsAssignableFrom is true for IFeature itself and for every interface or base class
            // implementing it, which is why IFeature and some base types have to be listed in the
            // exclusions.
            var ifeature = typeof (IFeature);
            var assembly = Assembly.GetAssembly(typeof(InfiniteScreenHidFeature));
            var coreassembly = Assembly.GetAssembly(typeof (CleanUiFeature));
            var exclude = new[]
            {
                typeof(VJoyHidFeature),
                typeof(SimConnectHidFeature),
                typeof(FreeTrackHidFeature),
                typeof(IFeature),
                typeof(UnityFeatureBase),
                typeof(NamedUnsupportedFeature)
            };
            // Open generic types are dropped by the IsGenericType filter. Except also removes
            // duplicates, so if both lookups return the same assembly, each type still appears
            // once.
            return assembly.GetTypes().Concat(coreassembly.GetTypes())
                .Where(t => ifeature.IsAssignableFrom(t) && t.IsGenericType == false)
                .Except(exclude).ToList();
        }
        /// <summary>
        /// All available ViewModels
        /// </summary>
        public static IList<Type> ViewModels()
        {
            string ViewModelSuffix = "ViewModel";
            var assembly = Assembly.GetAssembly(typeof (FeatureViewModel));
            return assembly.GetTypes()
                .Where(t => t.Name.EndsWith(ViewModelSuffix))
                .Select(t => t)
                .ToList();
        }
        /// <summary>
        /// All available Features ViewModels
        /// </summary>
        public static IList<Type> FeatureViewModels()
        {
            string ViewModelSuffix = "ViewModel";
            var assembly = Assembly.GetAssembly(typeof(FeatureViewModel));
            // This differs from ViewModels only by the namespace test. A view model in a namespace
            // such as ...ViewModels.Features is kept, while one directly in ...ViewModels is not.
            return assembly.GetTypes()
                .Where(t => t.Name.EndsWith(ViewModelSuffix) && t.Namespace.EndsWith("Features"))
                .Select(t => t)
                .ToList();
        }
    }
}
