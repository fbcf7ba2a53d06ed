/*
 * Base for features whose only setting is an Enabled field. The constructor uses reflection once
 * to find the public GamePluginSettings property of type T and the public Enabled field of T. The
 * flag is then read and written through them.
 */
using System;
using System.Linq;
using System.Reflection;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public abstract class UnityFeatureWithoutSettings<T> : UnityFeatureBase
    {
        private readonly Type _type;
        private readonly PropertyInfo _rootProperty;
        private readonly FieldInfo _enabledField;

        protected UnityFeatureWithoutSettings(string id, GamePluginSettings settings) : base(id, settings)
        {
            this._type = typeof(T);
            this._enabledField = this._type.GetField("Enabled");
            // First throws InvalidOperationException when no public instance property has type T.
            // When several do, it uses the first one that reflection returns.
            this._rootProperty = typeof(GamePluginSettings).GetProperties(BindingFlags.Instance | BindingFlags.Public).First(p => p.PropertyType == this._type);
        }

        public override bool IsEnabled => (bool)this._enabledField.GetValue(this._rootProperty.GetValue(this.Settings));

        public override void Enable()
        {
            // Starts from default(T), so every other field of the block is reset. The block is
            // held as object so that, for a value-type T, SetValue changes the box that is then
            // cast back and assigned.
            object boxedBlock = default(T);
            this._enabledField.SetValue(boxedBlock, true);
            this._rootProperty.SetValue(this.Settings, (T)boxedBlock);

            this.OnCommitted();
        }

        public override void Disable()
        {
            object boxedBlock = default(T);
            this._enabledField.SetValue(boxedBlock, false);
            this._rootProperty.SetValue(this.Settings, (T)boxedBlock);

            this.OnCommitted();
        }
    }
}
