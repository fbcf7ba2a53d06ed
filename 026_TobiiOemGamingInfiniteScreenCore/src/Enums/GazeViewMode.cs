namespace Tobii.Oem.Gaming.InfiniteScreen.Core.Enums
{
	/// <summary>
	/// How gaze drives the view.
	/// </summary>
	public enum GazeViewMode
	{
		None,
		Direct,
		ExtendedView,
		FreeView,
		AelasticEyeView,
		// The games, the feature and the screens name the modes above under these names: no gaze
		// (None), the view placed at the gaze point (Direct), the view following the gaze within
		// the angle limits (ExtendedView), the view turning while gaze is off centre
		// (AelasticEyeView). Whether head pose adds to the gaze is the head view mode's part.
		Disabled = None,
		NormalViewMode = None,
		DirectViewMode = Direct,
		HardLockedEyeView = Direct,
		ZoomToGazePointHeadPoseEuler = Direct,
		Dynamic = ExtendedView,
		ElasticEyeView = ExtendedView,
		ExtendedViewMode = ExtendedView,
		Multiview = ExtendedView,
		FreeLookCameraControl = ExtendedView,
		GazeAndHeadPoseYaw = ExtendedView,
		GazeAndHeadPoseYawAndPitch = ExtendedView,
		GazeHeadCombined = ExtendedView,
		GazeOnly = ExtendedView,
		GazeOnlyYawAndPitch = ExtendedView,
		LookAround = ExtendedView,
		OffTopConfiguration = ExtendedView,
		TopConfiguration = ExtendedView,
		WithHead = ExtendedView,
		WithoutHead = ExtendedView,
		Free = FreeView,
		Immersive = AelasticEyeView,
		MouseEmulation = AelasticEyeView,
		MurasakiMode = AelasticEyeView
	}
}
