/*
 * Replaces CrossImage.DrawCursor while the extended view is active and no menu, inventory, letter,
 * diary, dialog warning or pause is showing. The prefix skips the original drawing, and the
 * postfix draws the current hand texture moved by the crosshair's offset. Both re-evaluate
 * IsEnabled.
 */
using Harmony;
using UnityEngine;

namespace EyeTrackingPlugin
{
	[HarmonyPatch(typeof(CrossImage))]
	[HarmonyPatch("DrawCursor")]
	public class CrossImageDrawCursorPatch
	{
		private static PlayerControl _playerControl;
		private static PlayerControl PlayerControl
		{
			get
			{
				// The lookup repeats on each access until a PlayerControl is found.
				if (_playerControl != null) return _playerControl;
				return _playerControl = Object.FindObjectOfType<PlayerControl>();
			}
		}

		/// <summary>
		/// A near-zero frame time is treated as the game being paused.
		/// </summary>
		private static bool IsPaused => Time.deltaTime < 1e-08f;
		
		private static bool IsEnabled =>
			SettingsManager.GetSettings().ExtendedView.Enabled &&
			!Cursor.visible &&
			!IsPaused &&
			PlayerControl != null &&
			PlayerControl.enabled &&
			!InventoryGUI.inventoryActive &&
			(Letter.Instance == null || !Letter.Instance.isActive) &&
			!Diary.active &&
			!Utils.GetStaticClassPrivateField<GameObject>(typeof(Dialog), "warning").activeSelf &&
			!ScreenManager.GetManager.SomethingActive &&
			!QHelpers.MenuScene &&
			ExtendedViewFirstPerson.Instance != null;

		public static bool Prefix(CrossImage __instance)
		{
			// Returning false makes Harmony skip the original DrawCursor.
			if (IsEnabled) return false;

			return true;
		}

		public static void Postfix(CrossImage __instance)
		{
			if (!IsEnabled) return;
			
			var handImages = Utils.GetPrivateField<System.Collections.Generic.Dictionary<CrossImage.HandType, Texture>>(__instance, "handImages");
			var currentCursor = Utils.GetPrivateField<CrossImage.HandType>(__instance, "currentCursor");
			
			var crosshairScreenPosition = ExtendedViewFirstPerson.Instance.crosshairScreenPosition;
			// The y value is flipped because GUI coordinates grow downward and screen coordinates
			// grow upward.
			crosshairScreenPosition.y = Screen.height - crosshairScreenPosition.y;
			// Subtracting Utils.HalfScreen turns the position into the offset added to the mouse
			// position below.
			crosshairScreenPosition -= Utils.HalfScreen;
			
			// position
			GUI.DrawTexture(
				new Rect(
					Event.current.mousePosition.x - 40f + crosshairScreenPosition.x,
					Event.current.mousePosition.y - 40f + crosshairScreenPosition.y,
					80f,
					80f),
				handImages[currentCursor]);
		}
	}
}
