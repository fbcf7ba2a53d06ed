// Stand-in for Caliburn.Micro 3.x: IConductor, ConductorBase, ConductorBaseWithActiveItem and
// Conductor<T>.Collection.OneActive / AllActive.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Caliburn.Micro
{
    /// <summary>
    /// Caliburn.Micro's IConductor also declares ActivateItem(object) and the ActivationProcessed
    /// event. This stub declares neither and never raises such an event.
    /// </summary>
    public interface IConductor
    {
        void DeactivateItem(object item, bool close);
    }

    public static class ScreenExtensions
    {
        public static void TryActivate(object potentialActivatable)
        {
            (potentialActivatable as IActivate)?.Activate();
        }

        public static void TryDeactivate(object potentialDeactivatable, bool close)
        {
            (potentialDeactivatable as IDeactivate)?.Deactivate(close);
        }

        public static void CloseItem(this IConductor conductor, object item)
        {
            conductor.DeactivateItem(item, true);
        }
    }

    public abstract class ConductorBase<T> : Screen, IConductor where T : class
    {
        void IConductor.DeactivateItem(object item, bool close)
        {
            DeactivateItem((T)item, close);
        }

        public abstract void ActivateItem(T item);

        public abstract void DeactivateItem(T item, bool close);

        /// <summary>
        /// Makes this conductor the item's parent.
        /// </summary>
        protected virtual T EnsureItem(T newItem)
        {
            if (newItem is IChild node && node.Parent != this)
            {
                node.Parent = this;
            }

            return newItem;
        }
    }

    public abstract class ConductorBaseWithActiveItem<T> : ConductorBase<T> where T : class
    {
        private T _activeItem;

        public T ActiveItem
        {
            get => _activeItem;
            set => ActivateItem(value);
        }

        /// <summary>
        /// Deactivates (or closes) the previous item, then activates the new one if this conductor
        /// is active.
        /// </summary>
        protected virtual void ChangeActiveItem(T newItem, bool closePrevious)
        {
            ScreenExtensions.TryDeactivate(_activeItem, closePrevious);

            newItem = EnsureItem(newItem);

            if (IsActive)
            {
                ScreenExtensions.TryActivate(newItem);
            }

            _activeItem = newItem;
            NotifyOfPropertyChange(nameof(ActiveItem));
        }
    }

    public class Conductor<T> where T : class
    {
        public class Collection
        {
            /// <summary>
            /// Holds many items, one of them active.
            /// </summary>
            public class OneActive : ConductorBaseWithActiveItem<T>
            {
                private readonly BindableCollection<T> _items = new BindableCollection<T>();

                public OneActive()
                {
                    _items.CollectionChanged += (s, e) => SetParents(this, _items, e);
                }

                public IObservableCollection<T> Items => _items;

                public override void ActivateItem(T item)
                {
                    if (item != null && item.Equals(ActiveItem))
                    {
                        if (IsActive)
                        {
                            ScreenExtensions.TryActivate(item);
                        }

                        return;
                    }

                    ChangeActiveItem(item, false);
                }

                public override void DeactivateItem(T item, bool close)
                {
                    if (item == null)
                    {
                        return;
                    }

                    // Closing here does not consult IGuardClose: the item is deactivated and
                    // removed at once. Caliburn.Micro first runs its close strategy and keeps an
                    // item whose CanClose refuses.
                    if (!close)
                    {
                        ScreenExtensions.TryDeactivate(item, false);
                        return;
                    }

                    if (item.Equals(ActiveItem))
                    {
                        var index = _items.IndexOf(item);
                        var next = DetermineNextItemToActivate(_items, index);
                        ChangeActiveItem(next, true);
                    }
                    else
                    {
                        ScreenExtensions.TryDeactivate(item, true);
                    }

                    _items.Remove(item);
                }

                /// <summary>
                /// The item before the closed one, or the next one when the first is closed.
                /// </summary>
                private T DetermineNextItemToActivate(IList<T> list, int lastIndex)
                {
                    var toRemoveAt = lastIndex - 1;

                    if (toRemoveAt == -1 && list.Count > 1)
                    {
                        return list[1];
                    }

                    if (toRemoveAt > -1 && toRemoveAt < list.Count - 1)
                    {
                        return list[toRemoveAt];
                    }

                    return default(T);
                }

                protected override void OnActivate()
                {
                    ScreenExtensions.TryActivate(ActiveItem);
                }

                protected override void OnDeactivate(bool close)
                {
                    if (close)
                    {
                        _items.OfType<IDeactivate>().ToList().Apply(x => x.Deactivate(true));
                        _items.Clear();
                    }
                    else
                    {
                        ScreenExtensions.TryDeactivate(ActiveItem, false);
                    }
                }

                protected override T EnsureItem(T newItem)
                {
                    newItem = newItem == null
                        ? DetermineNextItemToActivate(_items, ActiveItem != null ? _items.IndexOf(ActiveItem) : 0)
                        : AddOrFind(_items, newItem);
                    return base.EnsureItem(newItem);
                }
            }

            /// <summary>
            /// Holds many items, all active while the conductor is.
            /// </summary>
            public class AllActive : ConductorBase<T>
            {
                private readonly BindableCollection<T> _items = new BindableCollection<T>();

                public AllActive()
                {
                    _items.CollectionChanged += (s, e) => SetParents(this, _items, e);
                }

                public IObservableCollection<T> Items => _items;

                protected override void OnActivate()
                {
                    _items.OfType<IActivate>().ToList().Apply(x => x.Activate());
                }

                protected override void OnDeactivate(bool close)
                {
                    _items.OfType<IDeactivate>().ToList().Apply(x => x.Deactivate(close));
                    if (close)
                    {
                        _items.Clear();
                    }
                }

                public override void ActivateItem(T item)
                {
                    if (item == null)
                    {
                        return;
                    }

                    item = EnsureItem(item);

                    if (IsActive)
                    {
                        ScreenExtensions.TryActivate(item);
                    }
                }

                public override void DeactivateItem(T item, bool close)
                {
                    if (item == null)
                    {
                        return;
                    }

                    ScreenExtensions.TryDeactivate(item, close);
                    // As in OneActive, the item's CanClose is never asked here, unlike
                    // Caliburn.Micro, which removes it only when its close strategy allows.
                    if (close)
                    {
                        _items.Remove(item);
                    }
                }

                protected override T EnsureItem(T newItem)
                {
                    return base.EnsureItem(AddOrFind(_items, newItem));
                }
            }

            /// <summary>
            /// The held item equal to the given one; one not held yet is added.
            /// </summary>
            private static T AddOrFind(IList<T> items, T item)
            {
                var index = items.IndexOf(item);
                if (index == -1)
                {
                    items.Add(item);
                    return item;
                }

                return items[index];
            }

            /// <summary>
            /// Items added to a conductor get it as parent; removed ones lose it.
            /// </summary>
            private static void SetParents(object conductor, IEnumerable<T> items, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        e.NewItems.OfType<IChild>().Apply(x => x.Parent = conductor);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        e.OldItems.OfType<IChild>().Apply(x => x.Parent = null);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        e.NewItems.OfType<IChild>().Apply(x => x.Parent = conductor);
                        e.OldItems.OfType<IChild>().Apply(x => x.Parent = null);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        items.OfType<IChild>().Apply(x => x.Parent = conductor);
                        break;
                }
            }
        }
    }
}
