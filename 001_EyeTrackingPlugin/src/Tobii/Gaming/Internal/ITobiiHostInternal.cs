using Tobii.Gaming.Extended;
using UnityEngine;

namespace Tobii.Gaming.Internal
{
    /// <summary>
    /// Make sure include all the fields used in our private API.
    /// </summary>
    public interface ITobiiHostInternal
    {
        /// <summary>
        /// Screen bounds are exposed as a state value because they can change.
        /// </summary>
        IStateValue<Rect> ScreenBounds { get; }
        GameViewInfo GameViewInfo { get; }
    }
}
