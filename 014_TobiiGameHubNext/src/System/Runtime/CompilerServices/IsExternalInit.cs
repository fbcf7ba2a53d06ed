/*
 * Supplies the marker type C# needs to allow init-only setters here.
 */
namespace System.Runtime.CompilerServices
{
    internal class IsExternalInit
    {
    }
}
