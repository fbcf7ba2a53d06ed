// Stand-in for Caliburn.Micro 3.x: IObservableCollection<T> and BindableCollection<T>.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Caliburn.Micro
{
    public interface IObservableCollection<T> : IList<T>, INotifyPropertyChangedEx, INotifyCollectionChanged
    {
        void AddRange(IEnumerable<T> items);

        void RemoveRange(IEnumerable<T> items);
    }

    /// <summary>
    /// An observable collection whose changes are made and announced on the UI thread; AddRange and
    /// RemoveRange announce one Reset.
    /// </summary>
    public class BindableCollection<T> : ObservableCollection<T>, IObservableCollection<T>
    {
        /// <summary>
        /// Only AddRange and RemoveRange switch notifications off here. Caliburn.Micro exposes this
        /// flag as the settable IsNotifying property, so callers can suspend notifications
        /// themselves.
        /// </summary>
        private bool _isNotifying = true;

        public BindableCollection()
        {
        }

        public BindableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public virtual void NotifyOfPropertyChange(string propertyName)
        {
            if (_isNotifying)
            {
                Execute.OnUIThread(() => OnPropertyChanged(new PropertyChangedEventArgs(propertyName)));
            }
        }

        public void Refresh()
        {
            Execute.OnUIThread(() =>
            {
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        protected sealed override void InsertItem(int index, T item)
        {
            Execute.OnUIThread(() => base.InsertItem(index, item));
        }

        protected sealed override void SetItem(int index, T item)
        {
            Execute.OnUIThread(() => base.SetItem(index, item));
        }

        protected sealed override void RemoveItem(int index)
        {
            Execute.OnUIThread(() => base.RemoveItem(index));
        }

        protected sealed override void ClearItems()
        {
            Execute.OnUIThread(() => base.ClearItems());
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_isNotifying)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_isNotifying)
            {
                base.OnPropertyChanged(e);
            }
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            Execute.OnUIThread(() =>
            {
                var previousNotificationSetting = _isNotifying;
                _isNotifying = false;
                var index = Count;
                foreach (var item in items.ToList())
                {
                    base.InsertItem(index++, item);
                }

                _isNotifying = previousNotificationSetting;
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        public virtual void RemoveRange(IEnumerable<T> items)
        {
            Execute.OnUIThread(() =>
            {
                var previousNotificationSetting = _isNotifying;
                _isNotifying = false;
                foreach (var item in items.ToList())
                {
                    var index = IndexOf(item);
                    if (index >= 0)
                    {
                        base.RemoveItem(index);
                    }
                }

                _isNotifying = previousNotificationSetting;
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }
    }
}
