/*
 * Moves a radial menu's selector toward the sector the player is looking at. The gaze point's
 * angle around the screen centre is snapped to a sector direction on a circle of the element
 * radius. The selector's stored offset then eases toward that point, and the result is written
 * back into the presenter's private state through reflection.
 */
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin
{
    class RadialMenuUtility
    {
        public static void UpdateSelectorByGazePoint(object __instance, GazePoint gazePoint, int numberOfItems, bool isShifted, float lerpSpeed = 4f)
        {
            // The presenter is found by field name, so any object with a _radialPresenter field
            // works; without one, the method returns and changes nothing.
            UnityEngine.MonoBehaviour _radialPresenter = Utils.GetPrivateField<UnityEngine.MonoBehaviour>(__instance, "_radialPresenter");

            if (_radialPresenter == null)
                return;

            // These fields are read from the presenter's base type, one level up, as the depth
            // argument 1 selects.
            float _elementRadius = Utils.GetPrivateFieldInParent<float>(_radialPresenter, "_elementRadius", 1);
            Vector3 _selectorMove = Utils.GetPrivateFieldInParent<Vector3>(_radialPresenter, "_selectorMove", 1);

            // Example with radius 100: gaze within 60 of the screen centre leaves the selector
            // untouched, between 60 and 150 it eases toward the sector, and beyond 150 the offset
            // resets to zero.
            float minDistanceToMove = _elementRadius * 0.6f;
            float maxDistanceToMove = _elementRadius * 1.5f;
            float distanceToCenter = Vector2.Distance(gazePoint.Screen, Utils.HalfScreen);

            Vector3 calculatedDisplacement = GetCalculatedDisplacementForRadialMenuCursor(gazePoint, _elementRadius, numberOfItems, isShifted);
            
            if (distanceToCenter > minDistanceToMove)
            {
                // The lerp fraction is lerpSpeed times deltaTime; at 4 and 60 fps the selector
                // covers about 0.067 of the remaining gap each frame.
                _selectorMove = (distanceToCenter < maxDistanceToMove) ? Vector3.Lerp(_selectorMove, calculatedDisplacement, lerpSpeed * Time.deltaTime) : Vector3.zero;
                Utils.SetPrivateFieldInParent<Vector3>(_radialPresenter, "_selectorMove", _selectorMove, 1);

                Vector3 constrainedPosition = Utils.InvokePrivateMethodInParent<Vector3>(_radialPresenter, 1, "GetConstrainedPosition", _radialPresenter.transform.localPosition, _selectorMove);
                Utils.SetPrivateFieldInParent<Vector3>(_radialPresenter,  "_selectingPosition", constrainedPosition, 1);

                Utils.InvokePrivateMethodInParent(_radialPresenter, 1, "CheckSelectorPosition", constrainedPosition);
            }
        }

        private static Vector3 GetCalculatedDisplacementForRadialMenuCursor(GazePoint gazePoint, float maxRadius, int numberOfItems, bool isShifted)
        {
            // The angle is in degrees in the range −180 to 180, measured from the positive x axis
            // at the screen centre.
            Vector2 diff = gazePoint.Screen - Utils.HalfScreen;
            float lookatPointAngle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

            // This is integer division, so numberOfItems must not be zero; 8 items give 45, while
            // 7 give 51 because the remainder is dropped.
            int angleBetween = 360 / numberOfItems;
            float shiftAngle = isShifted ? angleBetween / 2f : 0f;
            int shiftAngleMultiplier = (lookatPointAngle >= 0) ? 1 : -1;
            
            float calculatedAngle;
            if (isShifted)
            {
                // Example with 8 items: 100° truncates to 90 and adds 22.5, giving 112.5; −100°
                // gives −90 − 22.5 = −112.5.
                calculatedAngle = (shiftAngle * shiftAngleMultiplier) + ((int) (lookatPointAngle / angleBetween) * angleBetween);
            } else
            {
                // Example with 8 items: 100°/45 ≈ 2.22 rounds to 2, giving 90°.
                calculatedAngle = Mathf.RoundToInt(lookatPointAngle / angleBetween) * angleBetween;
            }

            return new Vector3(maxRadius * Mathf.Cos(calculatedAngle * Mathf.Deg2Rad), maxRadius * Mathf.Sin(calculatedAngle * Mathf.Deg2Rad));
        }
    }
}
