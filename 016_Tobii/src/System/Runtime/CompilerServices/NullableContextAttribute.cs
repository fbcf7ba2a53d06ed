/*
 * Internal attribute holding one nullability flag byte for a type, method or delegate.
 */
#pragma warning disable

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Flag keeps the byte exactly as passed.
        /// </summary>
        public NullableContextAttribute(Byte flag)
        {
            Flag = flag;
        }
    }
}
