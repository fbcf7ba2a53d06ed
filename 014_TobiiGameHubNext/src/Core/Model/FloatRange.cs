/*
 * Holds an inclusive float interval. It can test a value against the interval, clamp a value into
 * it, and clamp one range into another.
 */
using System;

namespace Tobii.GameHub.Next.Core.Model;

public readonly record struct FloatRange(float Minimum, float Maximum)
{
    public float Center => (Minimum + Maximum) * 0.5f;
    public float Length => Maximum - Minimum;

    public bool Contains(float value)
    {
        return Minimum <= value && value <= Maximum;
    }

    public float Clamp(float value)
    {
        // If Minimum is greater than Maximum, this returns Maximum.
        return Math.Min(Math.Max(Minimum, value), Maximum);
    }

    public FloatRange LimitedBy(FloatRange limits)
    {
        // For example, (0, 10) limited by (2, 5) gives (2, 5). (6, 8) limited by (0, 5) gives (5,
        // 5).
        return new FloatRange(limits.Clamp(Minimum), limits.Clamp(Maximum));
    }
}
