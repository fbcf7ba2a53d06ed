/*
 * Empty marker type the compiler needs for init-only setters on frameworks that lack it.
 */
namespace System.Runtime.CompilerServices
{
    internal class IsExternalInit
    {
    }
}
