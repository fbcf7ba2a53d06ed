// Stand-in for Splat (logging and service locator): ILogger, LogLevel, Locator.CurrentMutable.RegisterConstant,
// and Locator.Current.GetService, which the Squirrel stand-in uses to find the registered logger.
using System;
using System.Collections.Concurrent;

namespace Splat
{
    public enum LogLevel
    {
        Debug = 1,
        Info,
        Warn,
        Error,
        Fatal,
    }

    public interface ILogger
    {
        LogLevel Level { get; set; }
        void Write(string message, LogLevel logLevel);
    }

    public interface IReadonlyDependencyResolver
    {
        object GetService(Type serviceType);
    }

    public interface IMutableDependencyResolver
    {
        void RegisterConstant(object value, Type serviceType);
    }

    public static class Locator
    {
        private static readonly Resolver Instance = new Resolver();

        public static IReadonlyDependencyResolver Current => Instance;
        public static IMutableDependencyResolver CurrentMutable => Instance;

        private class Resolver : IReadonlyDependencyResolver, IMutableDependencyResolver
        {
            private readonly ConcurrentDictionary<Type, object> _constants = new ConcurrentDictionary<Type, object>();

            public object GetService(Type serviceType) => _constants.TryGetValue(serviceType, out var value) ? value : null;

            public void RegisterConstant(object value, Type serviceType) => _constants[serviceType] = value;
        }
    }
}
