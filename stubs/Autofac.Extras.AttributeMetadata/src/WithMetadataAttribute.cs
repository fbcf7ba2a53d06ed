// Stand-in for Autofac.Extras.AttributeMetadata: WithMetadataAttribute (a constructor parameter filled
// from the component whose metadata key has the given value, where attribute filtering is on).
using System;
using System.Linq;
using System.Reflection;
using Autofac.Core;
using Autofac.Features.AttributeFilters;

namespace Autofac.Extras.AttributeMetadata
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class WithMetadataAttribute : ParameterFilterAttribute
    {
        public WithMetadataAttribute(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public object Value { get; }

        private IComponentRegistration Find(ParameterInfo parameter, IComponentContext context)
        {
            return context.ComponentRegistry.RegistrationsFor(new TypedService(parameter.ParameterType))
                .FirstOrDefault(r => r.Metadata.TryGetValue(Key, out var value) && Equals(value, Value));
        }

        public override object ResolveParameter(ParameterInfo parameter, IComponentContext context)
        {
            var registration = Find(parameter, context);
            return registration == null
                ? null
                : context.ResolveComponent(registration, Enumerable.Empty<Parameter>());
        }
    }
}
