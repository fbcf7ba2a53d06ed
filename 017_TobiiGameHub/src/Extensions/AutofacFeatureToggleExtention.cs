/*
 * Forces a chosen feature toggle on by decorating the toggle dictionary in the Autofac container.
 * A lookup for the toggle's type name returns the true string, and every other key passes through
 * to the inner dictionary.
 */
using Autofac;
using Tobii.GameHub.Core.FeatureToggles;
using Tobii.GameHub.Core.FeatureToggles.Toggles;

namespace Tobii.GameHub.Extensions
{
	public static class AutofacFeatureToggleExtention
	{
		public static ContainerBuilder EnableFeatureToggle<T>(this ContainerBuilder containerBuilder) where T : FeatureToggle
		{
			// Each call adds another decorator layer, so several toggles can be forced on.
			containerBuilder.RegisterDecorator<EnableFeatureToggleDecorator<T>, IFeatureToggleDictionary>();
			return containerBuilder;
		}

		public class EnableFeatureToggleDecorator<T> : IFeatureToggleDictionary
		{
			private readonly IFeatureToggleDictionary _featureToggleDictionary;

			public EnableFeatureToggleDecorator(IFeatureToggleDictionary featureToggleDictionary)
			{
				_featureToggleDictionary = featureToggleDictionary;
			}

			public string GetValueForKey(string key)
			{
				// The key must equal the short type name exactly, without its namespace.
				return key == typeof(T).Name 
					? bool.TrueString 
					: _featureToggleDictionary.GetValueForKey(key);
			}
		}
	}
}
