namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Enums
{
	/// <summary>
	/// How head movement drives the view.
	/// </summary>
	public enum HeadViewMode
	{
		None,
		Direct,
		Dynamic,
		// The games, the feature and the screens name the modes above under these names: no head
		// view (None), head rotation written to the view (Direct, the feature's 6DoF tracking),
		// head rotation that also sets how far gaze turns the view (Dynamic, the feature's 3DoF
		// tracking). The last five name modes the feature has no mapping for.
		CameraAngleOffset = None,
		Disabled = None,
		NormalView = None,
		Off = None,
		WithoutHead = None,
		Absolute = Direct,
		HeadRotationAndPosition = Direct,
		RotateAndMove = Direct,
		Track6DoF = Direct,
		WithHead = Direct,
		HeadRotation = Dynamic,
		RotateOnly = Dynamic,
		Track3DoFLockGaze = Dynamic,
		AbsoluteMirrored,
		HeropilotYaw,
		HeropilotYawAndPitch,
		YawAndPitch,
		YawOnly
	}
}
