/*
 * Wraps ElectricArc.LateUpdate: the prefix saves the extended first-person view's rotation and
 * calls its Rotate, and the postfix restores the saved rotation, so the view is altered only while
 * the arc updates.
 */
using Harmony;
using UnityEngine;

namespace EyeTrackingPlugin
{
    [HarmonyPatch(typeof(ElectricArc))]
    [HarmonyPatch("LateUpdate")]
    public class ElectricArcLateUpdatePatch
    {
        private static ExtendedViewFirstPerson _extendedView;
        /// <summary>
        /// Caches the lookup; the Unity null check repeats FindObjectOfType while none exists or
        /// after it is destroyed.
        /// </summary>
        private static ExtendedViewFirstPerson ExtendedView { get => _extendedView != null ? _extendedView : _extendedView = Object.FindObjectOfType<ExtendedViewFirstPerson>(); }

        private static Quaternion _rotation;

        public static bool Prefix(ElectricArc __instance)
        {
            if (ExtendedView != null)
            {
                _rotation = ExtendedView.transform.rotation;
                ExtendedView.Rotate(ExtendedView.transform, 1f, Vector3.zero, true);
            }
            // True lets the original LateUpdate run between prefix and postfix.
            return true;
        }

        public static void Postfix(ElectricArc __instance)
        {
            if (ExtendedView != null)
            {
                ExtendedView.transform.rotation = _rotation;
            }
        }
    }
}
