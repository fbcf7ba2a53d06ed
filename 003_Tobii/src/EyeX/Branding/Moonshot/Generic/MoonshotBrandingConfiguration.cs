/*
 * Supplies the configuration for the Moonshot generic branding. It enables four settings modules:
 * presence, display turn-off, workstation suspend and Moonshot settings. It sets no default
 * setting values and no constraints, returning null for both, and needs no setup from the branding
 * context.
 */
namespace Tobii.EyeX.Branding.Moonshot.Generic
{
    using System;
    using System.Collections.Generic;
    using Framework;
    using Interaction.Settings.AvailabilityControl;
    using Interaction.Settings.Branding;
    using Interaction.Settings.Configuration.Moonshot;
    using Interaction.Settings.Configuration.Presence;

    /// <summary>
    /// For Moonshot generic
    /// </summary>
    internal class MoonshotBrandingConfiguration : IBrandingConfiguration
    {
        public void Initialize(IBrandingContext context)
        {
            
        }

        public ISettingValue[] GetSettingDefaults()
        {
            return null;
        }

        public Type[] GetAvailableModulesAndFeatures()
        {
            // The modules offered are exactly these four types, in this order; any module not
            // listed here is not made available.
            return new Type[] 
            {
                typeof(PresenceSettings), 
                typeof(TurnOffDisplaySettings), 
                typeof(SuspendWorkstationSettings),
                typeof(MoonshotSettings)
           };
        }

        public IDictionary<Type, IList<IConstraint>> GetConstraintsForModulesAndFeatures()
        {
            return null;
        }
    }
}
