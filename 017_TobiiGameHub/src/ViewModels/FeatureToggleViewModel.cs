/*
 * Presents a feature toggle for display: its description is the toggle's runtime type name, its
 * state mirrors Enabled, and AppConfText builds an appSettings snippet setting a key of that name
 * to true.
 */
using System;
using Caliburn.Micro;
using Tobii.GameHub.Core.FeatureToggles;

namespace Tobii.GameHub.ViewModels
{
    public class FeatureToggleViewModel : Screen
    {
        private readonly IFeatureToggle _model;
        
        public FeatureToggleViewModel(IFeatureToggle model)
        {
            _model = model;
        }

        public string Description => _model.GetType().Name;

        public bool IsEnabled => _model.Enabled;

        public string AppConfText => "<appSettings>" + Environment.NewLine +
                                     "     <add key=\"" + Description + "\" value =\"true\"/>" + Environment.NewLine +
                                     "</appSettings>";
    }
}
