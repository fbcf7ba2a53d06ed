/*
 * Builds the object a settings object configures, by naming convention and Autofac resolution. The
 * settings class name must end in "Settings", ignoring case. Dropping that suffix names the class
 * to build in the same namespace, and the container resolves it with the settings object as a
 * typed constructor argument plus any extra parameters.
 */
using Autofac;
using Autofac.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Tobii.Oem.Gaming.Common
{
    public class SettingsToMasterTypeFactory
    {
        private const string SettingsSuffix = "SETTINGS";
        private readonly ILifetimeScope _container;

        public SettingsToMasterTypeFactory(ILifetimeScope container)
        {
            _container = container;
        }

        public TMasterBaseType CreateMasterTypeFromSettings<TSettingsType, TMasterBaseType>(TSettingsType settingsObject, params Parameter[] additionalDependencies) where TSettingsType : class where TMasterBaseType : class
        {
            // Uses the runtime type, so a derived settings class maps by its own name, and a null
            // settings object throws here.
            var settingsType = settingsObject.GetType();
            if (settingsType.Name.EndsWith(SettingsSuffix, StringComparison.OrdinalIgnoreCase) == false)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Tried to create a master type from a type that was not a settings type! {0}", settingsType.Name));

            // For example, FanSettings in namespace A.B leads to A.B.Fan.
            var masterTypeSuffix = settingsType.Name.Remove(settingsType.Name.Length - SettingsSuffix.Length, SettingsSuffix.Length);
            var masterTypeGenericName = settingsType.Namespace + "." + masterTypeSuffix;
            // Looks first in the assembly that defines the settings type, then in the calling
            // assembly and mscorlib.
            var masterType = settingsType.Assembly.GetType(masterTypeGenericName) ?? Type.GetType(masterTypeGenericName);
            if (masterType == null)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Tried to create a master type that does not exist! {0}", masterTypeGenericName));

            var parameters = new List<Parameter> { new TypedParameter(settingsType, settingsObject) };
            parameters.AddRange(additionalDependencies);

            // The cast uses as, so a resolved object that is not a TMasterBaseType yields null
            // instead of an exception.
            return _container.Resolve(masterType, parameters) as TMasterBaseType;
        }
    }

}
