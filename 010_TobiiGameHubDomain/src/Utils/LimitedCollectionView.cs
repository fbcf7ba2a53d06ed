using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Tobii.GameHub.Domain.Interfaces;

namespace Tobii.GameHub.Domain.Utils
{
    /// <summary>
    /// Wrapper creating a read-only view of a INotifyingCollection, in which a maximum amount of items can be seen at the same time.
    ///
    /// Unlike a normal collection wrapper, this one can be refreshed by explicitly calling the Refresh method.
    /// </summary>
    /// <remarks>
    /// The reason this doesn't implement
    /// IList is three-fold:
    /// 1) the index setter is forbidden
    /// 2) the index getter show only 'filtered' elements
    /// 3) this wrapper is read-only and cannot be edited
    /// </remarks>
    /// <typeparam name="TSource">Type of the source collection.</typeparam>
    /// <typeparam name="TItem">Type of the items in the source collection.</typeparam>
    public class LimitedCollectionView<TSource, TItem> : ILimitedCollectionView<TItem>
        where TSource : IEnumerable, INotifyCollectionChanged
    {
        #region Fields

        /// <summary>
        /// _original mirrors the source items; _activeIndexes are the visible positions, always 0
        /// to Count-1 in order.
        /// </summary>
        private readonly TSource _source;
        private readonly List<TItem> _original;
        private readonly List<int> _activeIndexes;
        private int _maxCount;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the LimitedCollectionView class to wrap and control
        /// </summary>
        /// <param name="source">Source INotifyCollectionChanged collection to wrap.</param>
        /// <param name="maxCount">Maximum number of items this view can wrap at the same time.</param>
        public LimitedCollectionView(TSource source, int maxCount = int.MaxValue)
        {
            _source = source;
            _original = new List<TItem>();
            _activeIndexes = new List<int>();
            // Goes through the setter so the first Refresh fills the view, except when maxCount
            // equals the default zero value of the field.
            MaxCount = maxCount;

            _source.CollectionChanged += OnSourceCollectionChanged;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Returns whether the wrapper is empty.
        /// </summary>
        public bool IsEmpty => _activeIndexes.Count == 0;

        /// <summary>
        /// Returns whether the wrapper is hiding some of the original source items.
        /// </summary>
        public bool HasHiddenItems => Count < SourceCount;

        /// <summary>
        /// Gets the number of elements visible in this view.
        /// </summary>
        public int Count => _activeIndexes.Count;

        /// <summary>
        /// Gets the full number of elements contained in this view's source.
        /// </summary>
        public int SourceCount => _original.Count;

        /// <summary>
        /// Gets or sets the maximum size of the current view.
        /// </summary>
        public int MaxCount
        {
            get { return _maxCount; }
            set
            {
                if (value != _maxCount)
                {
                    _maxCount = value;
                    Refresh();
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MaxCount"));
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Refreshes the collection view reading the underlying source.
        ///
        /// This lets you decide how and when the view should be updated:
        /// for example, you may decide to always display the first three elements
        /// added to the collection, or to show the 5 oldest elements and ignore
        /// more modern entries.
        /// </summary>
        public void Refresh()
        {
            _original.Clear();
            _activeIndexes.Clear();

            // Refresh active and original
            _original.AddRange(_source.Cast<TItem>());
            var maxCount = MaxCount;
            // Visible indexes are simply the first MaxCount positions; with 5 items and MaxCount 3
            // they are 0, 1 and 2.
            _activeIndexes.AddRange(_original.Select((_, i) => i).Take(maxCount));

            // Invoke events
            CollectionChanged?.Invoke(this,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEmpty"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasHiddenItems"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SourceCount"));
        }

        /// <summary>
        /// Gets an enumerator to walk the list.
        /// </summary>
        /// <returns>The enumerator of the collection.</returns>
        public IEnumerator<TItem> GetEnumerator() =>
            _activeIndexes.Select(i => _original[i]).GetEnumerator();

        #endregion

        #region IEnumerable implementation
        
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #endregion

        #region INotifyCollectionChanged implementation

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private methods
        
        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only single-item adds and removes are handled one by one; moves, replaces, resets
            // and batches rebuild the whole view.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems?.Count == 1 &&
                e.NewItems[0] is TItem addedItem)
            {
                HandleItemAdded(addedItem, e.NewStartingIndex);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems?.Count == 1 &&
                     e.OldItems[0] is TItem removedItem)
            {
                HandleItemRemoved(removedItem, e.OldStartingIndex);
            }
            // Could optimize for add/remove in case of MaxCount = 0... but why would you do that?
            else
            {
                Refresh();
            }
        }

        /// <summary>
        /// Adding inside the visible range shows the item at its index; if that overflows the view,
        /// the item pushed to position maxCount is reported as removed.
        /// </summary>
        void HandleItemAdded(TItem item, int index)
        {
            var hadHiddenItems = HasHiddenItems;

            // Add the item where it is
            _original.Insert(index, item);
            var maxCount = MaxCount;
            // An item added at or beyond MaxCount stays hidden and changes only the source count.
            if (index < maxCount)
            {
                // Force collectionchanged
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
                
                // Dumb check to see if we have more elements than we can show
                if (_original.Count > maxCount)
                {
                    // With MaxCount 3 and four items after the insert, the item now at index 3 has
                    // been pushed out of view.
                    CollectionChanged?.Invoke(this,
                        new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                            _original[maxCount], maxCount));
                }
                else
                {
                    // The view grows by one at its end since visible indexes are contiguous from
                    // zero.
                    _activeIndexes.Add(_activeIndexes.Count > 0 ? _activeIndexes.Last() + 1 : 0);
                    if (_activeIndexes.Count == 1)
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEmpty"));
                    }

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
                }
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SourceCount"));

            if (HasHiddenItems != hadHiddenItems)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasHiddenItems"));
            }
        }
        
        /// <summary>
        /// Removing inside the visible range reports the removal; if hidden items existed, the
        /// first of them, now at maxCount - 1, moves into view.
        /// </summary>
        void HandleItemRemoved(TItem item, int index)
        {
            var hadHiddenItems = HasHiddenItems;
            // The count before removal decides whether a hidden item can fill the gap.
            var originalCount = _original.Count;
            _original.RemoveAt(index);
            var maxCount = MaxCount;
            if (index < maxCount)
            {
                // Dumb check to see if we have more elements than we can show
                if (originalCount > maxCount)
                {
                    // With MaxCount 3 and five items before removal, the item at index 2 after
                    // removal becomes visible at the last slot.
                    CollectionChanged?.Invoke(this,
                        new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                            _original[maxCount - 1], maxCount));
                }
                else
                {
                    // Without hidden items the view shrinks by dropping its last index.
                    _activeIndexes.RemoveAt(_activeIndexes.Count - 1);
                    if (_activeIndexes.Count == 0)
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEmpty"));
                    }

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
                }

                // Force collectionchanged
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SourceCount"));

            if (HasHiddenItems != hadHiddenItems)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HasHiddenItems"));
            }
        }
        #endregion
    }
}
