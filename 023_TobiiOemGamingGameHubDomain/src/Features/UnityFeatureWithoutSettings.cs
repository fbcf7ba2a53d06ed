/*
 * Generic on/off feature for a settings entry of type T whose only member in use is a public
 * Enabled field, found by reflection on the shared settings object.
 */
using System;
using System.Linq;
using System.Reflection;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public abstract class UnityFeatureWithoutSettings<T> : UnityFeatureBase
    {
        private readonly Type _type;
        private readonly PropertyInfo _rootProperty;
        private readonly FieldInfo _enabledField;

        protected UnityFeatureWithoutSettings(string name, GamePluginSettings settings) : base(name, settings)
        {
            _type = typeof(T);
            _enabledField = _type.GetField("Enabled");
            // First throws if the settings class has no public instance property of type T.
            _rootProperty = typeof(GamePluginSettings).GetProperties(BindingFlags.Instance | BindingFlags.Public).First(p => p.PropertyType == _type);
        }

        public override event Action Committed;

        public override bool IsEnabled => (bool)_enabledField.GetValue(_rootProperty.GetValue(Settings));

        public override void Enable()
        {
            // Starts from default(T), sets Enabled on the boxed copy and writes it back, so every
            // other member of the entry is reset to its default.
            object value = default(T);
            _enabledField.SetValue(value, true);
            _rootProperty.SetValue(Settings, (T)value);
            Committed?.Invoke();
        }

        public override void Disable()
        {
            object value = default(T);
            _enabledField.SetValue(value, false);
            _rootProperty.SetValue(Settings, (T)value);
            Committed?.Invoke();
        }
    }
}
