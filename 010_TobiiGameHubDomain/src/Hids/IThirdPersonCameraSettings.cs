/*
 * Third-person camera options: enabling, orbital mode, distance, and whether roll and head
 * position apply; SetDefaults resets them.
 */
namespace Tobii.GameHub.Domain.Hids
{
    public interface IThirdPersonCameraSettings
    {
        void SetDefaults();

        bool IsThirdPersonCameraEnabled { get; set; }
        bool IsThirdPersonCameraOrbital { get; set; }
        float ThirdPersonCameraDistance { get; set; }

        bool IsThirdPersonCameraRollEnabled { get; set; }
        bool IsThirdPersonCameraHeadPositionEnabled { get; set; }
    }
}
