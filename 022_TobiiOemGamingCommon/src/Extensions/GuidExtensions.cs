/*
 * Returns the first eight hex digits of the Guid's default hyphenated string form.
 */
using System;
namespace Tobii.Oem.Gaming.Common.Extensions
{
    public static class GuidExtensions
    {
        public static string GetData1(this Guid @this)
        {
            return @this.ToString().Substring(0, 8);
        }
    }
}
