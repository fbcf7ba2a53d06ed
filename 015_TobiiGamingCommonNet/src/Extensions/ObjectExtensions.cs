/*
 * Null tests written as extension methods, annotated so JetBrains analysis knows that a null
 * argument yields true or false respectively.
 */
using JetBrains.Annotations;

namespace Tobii.Gaming.Common.Net.Extensions
{
    public static class ObjectExtensions
    {
        [ContractAnnotation("null=>true")]
        public static bool IsNull(this object value)
        {
            return value == null;
        }

        [ContractAnnotation("null=>false")]
        public static bool IsNotNull(this object value)
        {
            return value != null;
        }
    }
}
