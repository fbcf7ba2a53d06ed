// Stand-in for the settings host's branding framework (the shape with Initialize and settings modules):
// the setting values, settings modules and constraints a branding sets.
using System;
using System.Collections.Generic;
using Tobii.EyeX.Interaction.Settings.AvailabilityControl;
using Tobii.EyeX.Interaction.Settings.Branding;

namespace Tobii.EyeX.Branding.Framework
{
    public interface IBrandingConfiguration
    {
        void Initialize(IBrandingContext context);

        ISettingValue[] GetSettingDefaults();

        Type[] GetAvailableModulesAndFeatures();

        IDictionary<Type, IList<IConstraint>> GetConstraintsForModulesAndFeatures();
    }
}
