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
		DirectViewMode,
		Disabled,
		Dynamic,
		ElasticEyeView,
		ExtendedViewMode,
		Free,
		FreeLookCameraControl,
		GazeAndHeadPoseYaw,
		GazeAndHeadPoseYawAndPitch,
		GazeHeadCombined,
		GazeOnly,
		GazeOnlyYawAndPitch,
		HardLockedEyeView,
		Immersive,
		LookAround,
		MouseEmulation,
		Multiview,
		MurasakiMode,
		NormalViewMode,
		OffTopConfiguration,
		TopConfiguration,
		WithHead,
		WithoutHead,
		ZoomToGazePointHeadPoseEuler
	}
}
