/*
 * Internal attribute that records nullability flags as a byte array, accepted on classes, members,
 * parameters, return values and generic parameters, once per target.
 */
#pragma warning disable

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single flag is wrapped in a one-element array so both constructors fill NullableFlags
        /// the same way.
        /// </summary>
        public NullableAttribute(Byte flag)
        {
            NullableFlags = new Byte[] { flag };
        }

        /// <summary>
        /// The array is stored as given.
        /// </summary>
        public NullableAttribute(Byte[] flags)
        {
            NullableFlags = flags;
        }
    }
}
