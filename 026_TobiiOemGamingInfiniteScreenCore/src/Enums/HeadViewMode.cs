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
		Absolute,
		AbsoluteMirrored,
		CameraAngleOffset,
		Disabled,
		HeadRotation,
		HeadRotationAndPosition,
		HeropilotYaw,
		HeropilotYawAndPitch,
		NormalView,
		Off,
		RotateAndMove,
		RotateOnly,
		Track3DoFLockGaze,
		Track6DoF,
		WithHead,
		WithoutHead,
		YawAndPitch,
		YawOnly
	}
}
