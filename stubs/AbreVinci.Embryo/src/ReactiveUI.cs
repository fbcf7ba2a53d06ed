// Stands in for AbreVinci.Embryo.ReactiveUI (view models bound to observables, hosted windows),
// written from the callers in this repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;

namespace AbreVinci.Embryo.ReactiveUI
{
    public interface IReactiveOneWayBinding<out T>
    {
        T Value { get; }
    }

    public interface IReactiveTwoWayBinding<T>
    {
        T Value { get; set; }
    }

    public interface IReactiveCollectionView<out T> : IEnumerable<T>, INotifyCollectionChanged
    {
    }

    public interface IReactiveViewModelHost
    {
        TViewModel HostViewModel<TViewModel>(Func<TViewModel> createViewModel);
    }

    public interface IReactiveWindow
    {
        void Show();
        void Hide();
        void Close();
        object Content { get; }
        event EventHandler Closed;
    }

    public interface IReactiveWindowFactory
    {
        IReactiveWindow CreateWindow<TViewModel>(string windowName, Func<TViewModel> createViewModel);
    }

    public interface IReactiveWindowController<out TViewModel>
    {
    }

    /// <summary>
    /// View models created inside HostViewModel observe their bindings on the host's scheduler (the UI
    /// thread); created elsewhere, they observe on the thread the values arrive on.
    /// </summary>
    public class ReactiveViewModelHost : IReactiveViewModelHost
    {
        [ThreadStatic] private static IScheduler _current;

        /// <summary>
        /// The flag's meaning is not known from the callers; it changes nothing here.
        /// </summary>
        public ReactiveViewModelHost(IScheduler scheduler, bool flag)
        {
            Scheduler = scheduler;
        }

        internal IScheduler Scheduler { get; }

        internal static IScheduler Current => _current ?? ImmediateScheduler.Instance;

        public TViewModel HostViewModel<TViewModel>(Func<TViewModel> createViewModel)
        {
            var previous = _current;
            _current = Scheduler;
            try
            {
                return createViewModel();
            }
            finally
            {
                _current = previous;
            }
        }
    }

    public abstract class ReactiveViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly CompositeDisposable _disposables = new();
        private readonly IScheduler _scheduler = ReactiveViewModelHost.Current;

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected IReactiveOneWayBinding<T> CreateOneWayBinding<T>(IObservable<T> observable, string propertyName)
        {
            var binding = new Binding<T>(null);
            Observe(observable, value => binding.Set(value, propertyName, this));
            return binding;
        }

        /// <summary>
        /// Setting Value only calls onSet; Value changes when the observable emits.
        /// </summary>
        protected IReactiveTwoWayBinding<T> CreateTwoWayBinding<T>(IObservable<T> observable, Action<T> onSet,
            string propertyName)
        {
            var binding = new Binding<T>(onSet);
            Observe(observable, value => binding.Set(value, propertyName, this));
            return binding;
        }

        /// <summary>
        /// Keeps the current view model while predicate holds for the new model; otherwise creates a new
        /// one and disposes the old.
        /// </summary>
        protected IReactiveOneWayBinding<TViewModel> CreateOneWayAsViewModelBinding<TModel, TViewModel>(
            IObservable<TModel> model, Func<TModel, TViewModel> create, Func<TViewModel, TModel, bool> predicate,
            string propertyName)
        {
            var binding = new Binding<TViewModel>(null);
            Observe(model, m =>
            {
                var current = binding.Value;
                if (current != null && predicate(current, m))
                    return;
                binding.Set(create(m), propertyName, this);
                (current as IDisposable)?.Dispose();
            });
            _disposables.Add(Disposable.Create(() => (binding.Value as IDisposable)?.Dispose()));
            return binding;
        }

        protected ReactiveCollection<TViewModel> BindListAsViewModels<TModel, TViewModel>(
            IObservable<IImmutableList<TModel>> models, Func<TModel, TViewModel> create,
            Func<TViewModel, TModel, bool> predicate)
        {
            var collection = new ReactiveCollection<TViewModel>();
            Observe(models, list => collection.Update(list, create, predicate));
            _disposables.Add(collection);
            return collection;
        }

        protected ICommand BindCommand(Action execute) => BindCommand<object>(_ => execute(), null);

        protected ICommand BindCommand(Action execute, IObservable<bool> canExecute)
            => BindCommand<object>(_ => execute(), canExecute);

        protected ICommand BindCommand<T>(Action<T> execute) => BindCommand(execute, null);

        protected ICommand BindCommand<T>(Action<T> execute, IObservable<bool> canExecute)
        {
            var command = new Command<T>(execute, canExecute == null);
            if (canExecute != null)
                Observe(canExecute, command.SetCanExecute);
            return command;
        }

        private void Observe<T>(IObservable<T> observable, Action<T> onNext)
            => _disposables.Add(observable.ObserveOn(_scheduler).Subscribe(onNext));

        public virtual void Dispose() => _disposables.Dispose();

        private sealed class Binding<T> : IReactiveOneWayBinding<T>, IReactiveTwoWayBinding<T>
        {
            private readonly Action<T> _onSet;
            private T _value;

            public Binding(Action<T> onSet)
            {
                _onSet = onSet;
            }

            public T Value
            {
                get => _value;
                set => _onSet(value);
            }

            public void Set(T value, string propertyName, ReactiveViewModel owner)
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;
                _value = value;
                owner.RaisePropertyChanged(propertyName);
            }
        }

        private sealed class Command<T> : ICommand
        {
            private readonly Action<T> _execute;
            private bool _canExecute;

            public Command(Action<T> execute, bool canExecute)
            {
                _execute = execute;
                _canExecute = canExecute;
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter) => _canExecute;

            public void Execute(object parameter)
            {
                if (_canExecute)
                    _execute(parameter is T value ? value : default);
            }

            public void SetCanExecute(bool canExecute)
            {
                if (_canExecute == canExecute)
                    return;
                _canExecute = canExecute;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// View models for a list of models, reused while the predicate matches, in model order.
    /// </summary>
    public sealed class ReactiveCollection<T> : IReactiveCollectionView<T>, IDisposable
    {
        private List<T> _items = new();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal void Update<TModel>(IImmutableList<TModel> models, Func<TModel, T> create,
            Func<T, TModel, bool> predicate)
        {
            var old = _items;
            var items = models.Select(m => old.FirstOrDefault(vm => predicate(vm, m)) is { } existing ? existing : create(m))
                .ToList();
            _items = items;
            foreach (var removed in old.Except(items))
                (removed as IDisposable)?.Dispose();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// A view of this collection kept sorted, also when an item's properties change.
        /// </summary>
        public IReactiveCollectionView<T> Sort(Comparison<T> comparison) => new SortedView(this, comparison);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
            foreach (var item in _items)
                (item as IDisposable)?.Dispose();
            _items = new List<T>();
        }

        private sealed class SortedView : IReactiveCollectionView<T>
        {
            private readonly ReactiveCollection<T> _source;
            private readonly Comparison<T> _comparison;
            private List<T> _sorted = new();

            public SortedView(ReactiveCollection<T> source, Comparison<T> comparison)
            {
                _source = source;
                _comparison = comparison;
                _source.CollectionChanged += (_, _) => Resort(true);
                Resort(true);
            }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            private void Resort(bool itemsChanged)
            {
                if (itemsChanged)
                {
                    foreach (var item in _sorted.OfType<INotifyPropertyChanged>())
                        item.PropertyChanged -= OnItemChanged;
                    foreach (var item in _source._items.OfType<INotifyPropertyChanged>())
                        item.PropertyChanged += OnItemChanged;
                }

                var sorted = _source._items.ToList();
                sorted.Sort(_comparison);
                _sorted = sorted;
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            private void OnItemChanged(object sender, PropertyChangedEventArgs e) => Resort(false);

            public IEnumerator<T> GetEnumerator() => _sorted.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    /// <summary>
    /// Opens a window while isOpen is true and closes it when it turns false; a window the user closes
    /// reports through onClosed.
    /// </summary>
    public abstract class ReactiveUserInterface
    {
        private readonly IReactiveViewModelHost _viewModelHost;
        private readonly IReactiveWindowFactory _windowFactory;
        protected ReactiveUserInterface(IReactiveViewModelHost viewModelHost, IReactiveWindowFactory windowFactory)
        {
            _viewModelHost = viewModelHost;
            _windowFactory = windowFactory;
        }

        protected IReactiveWindowController<TViewModel> AddWindow<TViewModel>(IObservable<bool> isOpen,
            string windowName, Func<TViewModel> createViewModel, Action onClosed)
        {
            var controller = new WindowController<TViewModel>(
                () => _windowFactory.CreateWindow(windowName, () => _viewModelHost.HostViewModel(createViewModel)),
                onClosed);
            var scheduler = (_viewModelHost as ReactiveViewModelHost)?.Scheduler ?? ImmediateScheduler.Instance;
            isOpen.DistinctUntilChanged().ObserveOn(scheduler).Subscribe(controller.SetOpen);
            return controller;
        }

        private sealed class WindowController<TViewModel> : IReactiveWindowController<TViewModel>
        {
            private readonly Func<IReactiveWindow> _createWindow;
            private readonly Action _onClosed;
            private IReactiveWindow _window;

            public WindowController(Func<IReactiveWindow> createWindow, Action onClosed)
            {
                _createWindow = createWindow;
                _onClosed = onClosed;
            }

            public void SetOpen(bool open)
            {
                if (open && _window == null)
                {
                    _window = _createWindow();
                    _window.Closed += OnWindowClosed;
                    _window.Show();
                }
                else if (!open && _window != null)
                {
                    var window = _window;
                    _window = null;
                    window.Closed -= OnWindowClosed;
                    window.Close();
                }
            }

            private void OnWindowClosed(object sender, EventArgs e)
            {
                if (_window == null)
                    return;
                _window.Closed -= OnWindowClosed;
                _window = null;
                _onClosed();
            }
        }
    }
}
