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
        private readonly string _key;
        private readonly object _value;

        public WithMetadataAttribute(string key, object value)
        {
            _key = key;
            _value = value;
        }

        private IComponentRegistration Find(ParameterInfo parameter, IComponentContext context)
        {
            return context.ComponentRegistry.RegistrationsFor(new TypedService(parameter.ParameterType))
                .FirstOrDefault(r => r.Metadata.TryGetValue(_key, out var value) && Equals(value, _value));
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
