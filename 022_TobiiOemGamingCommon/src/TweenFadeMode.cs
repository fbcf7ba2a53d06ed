namespace Tobii.Oem.Gaming.Common
{
    /// <summary>
    /// Start runs the tween curve as it is; End mirrors it (see Tween).
    /// </summary>
    public enum TweenFadeMode
    {
        Start,
        End
    }
}
