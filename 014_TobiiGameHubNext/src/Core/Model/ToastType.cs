/*
 * Kinds of toast; Success is zero, so it is the default value.
 */
namespace Tobii.GameHub.Next.Core.Model
{
    public enum ToastType
    {
        Success,
        Info,
        Danger
    }
}
