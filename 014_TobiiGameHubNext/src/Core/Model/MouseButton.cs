/*
 * Mouse buttons; None is zero, so it is the default value.
 */
namespace Tobii.GameHub.Next.Core.Model
{
    public enum MouseButton
    {
        None,
        Left,
        Middle,
        Right,
        XButton1,
        XButton2
    }
}
