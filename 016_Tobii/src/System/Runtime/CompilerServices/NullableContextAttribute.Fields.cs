namespace System.Runtime.CompilerServices
{
    internal sealed partial class NullableContextAttribute
    {
        /// <summary>
        /// Default nullability, same encoding, for members that carry no NullableAttribute of their
        /// own.
        /// </summary>
        public readonly Byte Flag;
    }
}
