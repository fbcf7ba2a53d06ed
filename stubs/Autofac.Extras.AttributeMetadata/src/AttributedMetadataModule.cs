// Stand-in for Autofac.Extras.AttributeMetadata: AttributedMetadataModule (component metadata from
// [MetadataAttribute] attributes on the component type).
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Autofac.Core;

namespace Autofac.Extras.AttributeMetadata
{
    /// <summary>
    /// Adds to each registration the public properties of every attribute on its type whose class
    /// is marked [MetadataAttribute]; metadata set at registration wins.
    /// </summary>
    public class AttributedMetadataModule : Module
    {
        protected override void AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
        {
            var attributes = registration.Activator.LimitType.GetCustomAttributes(true)
                .Where(a => a.GetType().GetCustomAttributes(typeof(MetadataAttributeAttribute), true).Any());

            foreach (var attribute in attributes)
            {
                var properties = attribute.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.DeclaringType != typeof(System.Attribute));
                foreach (var property in properties)
                {
                    if (!registration.Metadata.ContainsKey(property.Name))
                    {
                        registration.Metadata.Add(property.Name, property.GetValue(attribute, null));
                    }
                }
            }
        }
    }
}
