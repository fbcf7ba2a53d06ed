/*
 * Tests whether a Guid equals Guid.Empty or differs from it.
 */
using System;

namespace Tobii.Gaming.Common.Net.Extensions
{
    public static class GuidExtensions
    {
        public static bool IsEmpty(this Guid @this)
        {
            return @this.Equals(Guid.Empty);
        }

        public static bool IsNotEmpty(this Guid @this)
        {
            return !@this.IsEmpty();
        }
    }
}
