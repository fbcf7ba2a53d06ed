/*
 * Configures Json.NET for the app's model types. Property names are camel-cased, but dictionary
 * keys are written exactly as given. Immutable collection interfaces are mapped to concrete
 * immutable types so they can be created on read. The model's ID, range, hotkey, gradient and enum
 * types are routed to custom converters. The services pass the shared SerializerSettings instance
 * to their serialize and deserialize calls, so a change here changes the stored JSON format of the
 * files they read and write.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.App.Serialization
{
    public class ContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// One resolver instance is shared through these settings, and Json.NET caches contracts
        /// per resolver instance, so each type's contract is built once and then reused.
        /// </summary>
        public static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new ContractResolver()
        };

        public ContractResolver()
        {
            // Keys are left untouched so that dictionaries keyed by IDs, such as the feature
            // settings map, keep their exact string keys on both write and read.
            NamingStrategy = new CamelCaseNamingStrategy()
            {
                ProcessDictionaryKeys = false
            };
        }

        protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
        {
            var contract = base.CreateDictionaryContract(objectType);

            // The exact feature settings map type gets a converter that picks each value's
            // concrete type by its key; any other immutable dictionary interface is only given a
            // concrete type to create.
            if (objectType == typeof(IImmutableDictionary<FeatureId, FeatureSettings>))
            {
                contract.Converter = new FeatureSettingsDictonaryConverter();
            }
            else if (objectType.GetGenericTypeDefinition() == typeof(IImmutableDictionary<,>))
            {
                contract.CreatedType = typeof(ImmutableDictionary<,>).MakeGenericType(objectType.GetGenericArguments());
            }

            return contract;
        }

        protected override JsonArrayContract CreateArrayContract(Type objectType)
        {
            var contract = base.CreateArrayContract(objectType);

            // An interface type cannot be instantiated, so immutable lists are created as
            // ImmutableArray and immutable sets as ImmutableHashSet when read.
            if (objectType.GetGenericTypeDefinition() == typeof(IImmutableList<>))
            {
                contract.CreatedType = typeof(ImmutableArray<>).MakeGenericType(objectType.GetGenericArguments());
            }
            else if (objectType.GetGenericTypeDefinition() == typeof(IImmutableSet<>))
            {
                contract.CreatedType = typeof(ImmutableHashSet<>).MakeGenericType(objectType.GetGenericArguments());
            }

            return contract;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);

            // The first matching branch wins. Checking against the nullable form also matches the
            // plain struct, because Type.IsAssignableFrom reports a value type T as assignable to
            // Nullable<T>.
            if (typeof(HotkeyComponent).IsAssignableFrom(objectType))
            {
                contract.Converter = new HotkeyComponentConverter();
            }
            else if (typeof(SensitivityGradientSettings?).IsAssignableFrom(objectType))
            {
                contract.Converter = new SensitivityGradientSettingsConverter();
            }
            else if (typeof(FloatRange?).IsAssignableFrom(objectType))
            {
                contract.Converter = new FloatRangeConverter();
            }
            else if (typeof(GameId?).IsAssignableFrom(objectType))
            {
                contract.Converter = new GameIdConverter();
            }
            else if (typeof(FeatureId?).IsAssignableFrom(objectType))
            {
                contract.Converter = new FeatureIdConverter();
            }
            else if (typeof(GameSettingsProfileId?).IsAssignableFrom(objectType))
            {
                contract.Converter = new ProfileIdConverter();
            }

            return contract;
        }

        protected override JsonPrimitiveContract CreatePrimitiveContract(Type objectType)
        {
            var contract = base.CreatePrimitiveContract(objectType);

            // The Flags check must come first because both branches match enums: flags enums
            // become an array of names, and all other enums become a single name string instead of
            // a number.
            if (objectType.IsEnum && objectType.GetCustomAttributes(typeof(FlagsAttribute), false).Any())
            {
                contract.Converter = new EnumFlagsConverter();
            }
            else if (objectType.IsEnum)
            {
                contract.Converter = new EnumConverter();
            }

            return contract;
        }

        /// <summary>
        /// Because only writable properties are kept, a property without a usable setter is neither
        /// written to nor read from the JSON, so computed values do not appear in the files.
        /// </summary>
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // Keep only writable properties.
            return base.CreateProperties(type, memberSerialization).Where(p => p.Writable).ToList();
        }
    }
}
