/*
 * Supplies an empty configuration for the generic branding: initialization does nothing and every
 * getter returns a new empty array or dictionary.
 */
using System;
using System.Collections.Generic;
using Tobii.EyeX.Branding.Framework;
using Tobii.EyeX.Interaction.Settings.AvailabilityControl;
using Tobii.EyeX.Interaction.Settings.Branding;

namespace Tobii.EyeX.Branding.Tobii.Generic
{
    internal class TobiiBrandingConfiguration : IBrandingConfiguration
    {
        #region IBrandingConfiguration implemenation

        /// <summary>
        /// Ignores the context, so calling this before or after the getters changes nothing.
        /// </summary>
        public void Initialize(IBrandingContext context)
        {
        }

        public ISettingValue[] GetSettingDefaults()
        {
            return new ISettingValue[]
            {
            };
        }

        public Type[] GetAvailableModulesAndFeatures()
        {
            return new Type[]
            {
            };
        }

        /// <summary>
        /// Built anew on each call, so a caller's edits never reach later results.
        /// </summary>
        public IDictionary<Type, IList<IConstraint>> GetConstraintsForModulesAndFeatures()
        {
            return new Dictionary<Type, IList<IConstraint>>();
        }
        #endregion
    }
}
