/*
 * Replaces the game's mouse-driven camera rotation with a version that adds an eye-tracking
 * extended-view pitch and yaw offset. It also makes two LateUpdate methods see the extended-view
 * camera as the main camera. Each camera-swap patch saves the real camera in Harmony's __state in
 * its prefix and restores it in its postfix, so the swap lasts only for that one call.
 */
using Harmony;
using TheForest.UI.Multiplayer;
using TheForest.Utils;
using UnityEngine;

namespace EyeTrackingPlugin
{
	[HarmonyPatch(typeof(SimpleMouseRotator))]
	[HarmonyPatch("UpdateCameraRotation")]
	public class SimpleMouseRotatorPatch
	{
		/// <summary>
		/// Returning false skips the original method entirely; the Postfix below still runs and
		/// reproduces its work.
		/// </summary>
		public static bool Prefix(SimpleMouseRotator __instance, Vector2 modAngles)
		{
			return false;
		}

		public static void Postfix(SimpleMouseRotator __instance, Vector2 modAngles)
		{
			if (__instance.fixCameraRotation)
			{
				__instance.followAngles = modAngles;
				__instance.fixCameraRotation = false;
			}
			else
			{
				// Example: dampingTime 0.05, MouseSmoothing 0.5 and no override give 0.05 * 5 =
				// 0.25, which is clamped to 0.1, so smoothing never exceeds 0.1 seconds.
				float smoothTime = Mathf.Clamp(__instance.dampingTime * Mathf.Lerp(0f, 10f, PlayerPreferences.MouseSmoothing) + __instance.dampingOverride, 0f, 0.1f);
				// SmoothDamp updates the velocity by ref, so it is read from the instance and
				// written back to carry over between frames.
				Vector3 followVelocity = Utils.GetPrivateField<Vector3>(__instance, "followVelocity");
				__instance.followAngles = Vector3.SmoothDamp(__instance.followAngles, modAngles, ref followVelocity, smoothTime);
				Utils.SetPrivateField<Vector3>(__instance, "followVelocity", followVelocity);
			}
			// When input is stopped the follow angles still advance, but no rotation is applied.
			if (__instance.stopInput)
			{
				return;
			}
			Quaternion quaternion = __instance.originalRotation * Quaternion.Euler(-__instance.followAngles.x, __instance.followAngles.y, 0f);
			ExtendedViewFirstPerson extendedViewFirstPerson = EyeTrackingPluginManager.ExtendedViewFirstPerson;
			if (__instance.cameraRotator && extendedViewFirstPerson != null)
			{
				// The offset multiplies on the right, so it turns the view relative to the
				// mouse-aimed orientation; only rotators flagged cameraRotator get it.
				quaternion *= Quaternion.Euler(extendedViewFirstPerson.Pitch, extendedViewFirstPerson.Yaw, 0f);
			}
			if (__instance.useRigidbody)
			{
				__instance.rb.MoveRotation(quaternion);
				return;
			}
			__instance.transform.localRotation = quaternion;
		}
	}

	[HarmonyPatch(typeof(TheForest.Buildings.World.LastBuiltLocation))]
	[HarmonyPatch("LateUpdate")]
	public class LastBuiltLocationLateUpdatePatch
	{
		public static bool Prefix(TheForest.Buildings.World.LastBuiltLocation __instance, ref Camera __state)
		{
			ExtendedViewFirstPerson extendedView = LocalPlayer.MainCam.GetComponent<ExtendedViewFirstPerson>();
			__state = LocalPlayer.MainCam;
			if (extendedView != null)
			{
				// The global main camera points at the extended-view camera while the original
				// LateUpdate runs.
				LocalPlayer.MainCam = extendedView.CameraWithExtendedView;
				LocalPlayer.MainCamTr = LocalPlayer.MainCam.transform;
			}
			return true;
		}

		public static void Postfix(TheForest.Buildings.World.LastBuiltLocation __instance, Camera __state)
		{
			// Restores the camera saved by Prefix; MainCamTr is a separate field, so it is reset
			// as well.
			LocalPlayer.MainCam = __state;
			LocalPlayer.MainCamTr = LocalPlayer.MainCam.transform;
		}
	}

	[HarmonyPatch(typeof(PlayerName))]
	[HarmonyPatch("LateUpdate")]
	public class PlayerNameLateUpdatePatch
	{
		public static bool Prefix(ref Camera __state)
		{
			ExtendedViewFirstPerson extendedView = LocalPlayer.MainCam.GetComponent<ExtendedViewFirstPerson>();
			__state = LocalPlayer.MainCam;
			if (extendedView != null)
			{
				LocalPlayer.MainCam = extendedView.CameraWithExtendedView;
				LocalPlayer.MainCamTr = LocalPlayer.MainCam.transform;
			}
			return true;
		}

		public static void Postfix(Camera __state)
		{
			LocalPlayer.MainCam = __state;
			LocalPlayer.MainCamTr = LocalPlayer.MainCam.transform;
		}
	}
}
