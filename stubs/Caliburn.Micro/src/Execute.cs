// Stand-in for Caliburn.Micro 3.x: Execute, IPlatformProvider, PlatformProvider and the default (inline) provider.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>
    /// What the UI platform supplies: its thread and how a view closes. The bootstrapper installs the
    /// WPF one; without it everything runs on the calling thread.
    /// </summary>
    public interface IPlatformProvider
    {
        bool InDesignMode { get; }

        void BeginOnUIThread(Action action);

        Task OnUIThreadAsync(Action action);

        void OnUIThread(Action action);

        void ExecuteOnLoad(object view, Action<object> handler);

        Action GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult);
    }

    public static class PlatformProvider
    {
        public static IPlatformProvider Current { get; set; } = new DefaultPlatformProvider();
    }

    public class DefaultPlatformProvider : IPlatformProvider
    {
        public bool InDesignMode => false;

        public void BeginOnUIThread(Action action)
        {
            action();
        }

        /// <summary>
        /// With no UI thread the caller's thread stands for it: the action runs at once.
        /// </summary>
        public Task OnUIThreadAsync(Action action)
        {
            try
            {
                action();
                return Task.FromResult(true);
            }
            catch (Exception exception)
            {
                var failed = new TaskCompletionSource<bool>();
                failed.SetException(exception);
                return failed.Task;
            }
        }

        public void OnUIThread(Action action)
        {
            action();
        }

        public void ExecuteOnLoad(object view, Action<object> handler)
        {
            handler(view);
        }

        /// <summary>
        /// A conducted screen closes through its conductor; anything else has nothing to close.
        /// </summary>
        public virtual Action GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            if (viewModel is IChild child && child.Parent is IConductor conductor)
            {
                return () => conductor.CloseItem(viewModel);
            }

            return () => { };
        }
    }

    public static class Execute
    {
        public static bool InDesignMode => PlatformProvider.Current.InDesignMode;

        public static void BeginOnUIThread(this Action action)
        {
            PlatformProvider.Current.BeginOnUIThread(action);
        }

        public static Task OnUIThreadAsync(this Action action)
        {
            return PlatformProvider.Current.OnUIThreadAsync(action);
        }

        public static void OnUIThread(this Action action)
        {
            PlatformProvider.Current.OnUIThread(action);
        }
    }

    public static class IoC
    {
        public static Func<Type, string, object> GetInstance = (service, key) =>
            throw new InvalidOperationException("IoC is not initialized.");

        public static Func<Type, IEnumerable<object>> GetAllInstances = service =>
            throw new InvalidOperationException("IoC is not initialized.");

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }

    /// <summary>
    /// The assemblies searched for views.
    /// </summary>
    public static class AssemblySource
    {
        public static readonly IObservableCollection<System.Reflection.Assembly> Instance =
            new BindableCollection<System.Reflection.Assembly>();
    }

    internal static class EnumerableExtensions
    {
        public static void Apply<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
            {
                action(item);
            }
        }
    }
}
