using System.Collections.Generic;

namespace Tobii.GameHub.Domain.Utils
{
    /// <summary>
    /// Typed view of an ILimitedCollectionView.
    /// </summary>
    public interface ILimitedCollectionView<out T> : ILimitedCollectionView, IEnumerable<T>
    {
    }
}
