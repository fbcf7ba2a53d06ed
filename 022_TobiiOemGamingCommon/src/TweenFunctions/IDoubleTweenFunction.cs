namespace Tobii.Oem.Gaming.Common.TweenFunctions
{
    /// <summary>
    /// Turns a normalized value into a tween value. Each implementation decides which input range
    /// it accepts.
    /// </summary>
    public interface IDoubleTweenFunction
    {
        double GetTweenValue(double normalizedValue);
    }
}
