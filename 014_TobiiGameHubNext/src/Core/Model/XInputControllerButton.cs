/*
 * XInput controller buttons, including triggers, bumpers and diagonal D-pad directions; None is
 * zero and so the default. Values follow declaration order, so inserting a member renumbers every
 * later one wherever values are kept as numbers.
 */
namespace Tobii.GameHub.Next.Core.Model
{
    public enum XInputControllerButton
    {
        None,
        DPadUp,
        DPadLeft,
        DPadDown,
        DPadRight,
        DPadUpLeft,
        DPadRightUp,
        DPadDownLeft,
        DPadRightDown,
        LeftTrigger,
        RightTrigger,
        LeftBumper,
        RightBumper,
        A,
        B,
        X,
        Y,
        Back,
        Start,
        LeftStickButton,
        RightStickButton
    }
}
