/*
 * A bindable view over a source collection, capped by MaxCount, that exposes the shown and source
 * counts and whether any items are hidden.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Tobii.GameHub.Domain.Utils
{
    public interface ILimitedCollectionView : IEnumerable, INotifyCollectionChanged, INotifyPropertyChanged
    {
        bool IsEmpty { get; }
        bool HasHiddenItems { get; }
        int Count { get; }
        int SourceCount { get; }
        int MaxCount { get; set; }
    }
}
