/*
 * Draws an editable transform panel for one Transform, fixed at construction. A RectTransform gets
 * its own fields, and any other transform gets position, rotation and scale. Each value is copied
 * into a local and shown through DrawFunctions.VectorField. It is written back only when that call
 * returns true, so fields the user leaves alone are not reassigned. A single flag, kept across
 * Show calls, is the 3D/2D switch for RectTransforms and the local/world switch otherwise.
 */
using UnityEngine;

namespace Tobii.GameInspector
{
    public class InspectorTransform
    {
        private Transform _transform;
        /// <summary>
        /// True starts a RectTransform in 3D mode and any other transform in local space, because
        /// the same flag backs both toggles.
        /// </summary>
        private bool _transformLocalMode = true;

        public InspectorTransform(Transform transform)
        {
            _transform = transform;
        }

        public void Show(GameInspector build)
        {
            GUILayout.BeginVertical(GUI.skin.box);
            DrawFunctions.DrawTitle("Transform");

            if (_transform is RectTransform)
            {
                var rectTransform = (RectTransform)_transform;

                _transformLocalMode = GUILayout.Toggle(_transformLocalMode, new GUIContent("3D Mode", "3D/2D Toggle"));

                DrawFunctions.DrawTitle("Position");
                if (!_transformLocalMode)
                {
                    // In 2D mode only x and y of the anchored position are edited; 3D mode adds z
                    // through anchoredPosition3D.
                    Vector2 pos = rectTransform.anchoredPosition;
                    if (DrawFunctions.VectorField(ref pos))
                        rectTransform.anchoredPosition = pos;
                }
                else
                {
                    Vector3 pos = rectTransform.anchoredPosition3D;
                    if (DrawFunctions.VectorField(ref pos))
                        rectTransform.anchoredPosition3D = pos;
                }

                DrawFunctions.DrawTitle("Dimensions");
                // sizeDelta is the size added to the span between the anchors, so it equals the
                // width and height only when the anchors meet at one point.
                Vector2 rt = rectTransform.sizeDelta;
                if (DrawFunctions.VectorField(ref rt))
                    rectTransform.sizeDelta = rt;

                DrawFunctions.DrawTitle("Pivot");
                Vector2 pn = rectTransform.pivot;
                if (DrawFunctions.VectorField(ref pn))
                    rectTransform.pivot = pn;

                DrawFunctions.DrawTitle("Rotation");
                // Rotation is edited as Euler angles taken from the quaternion, which Unity
                // reports in the 0 to 360 range, so -90 degrees shows as 270. Quaternion.Euler
                // turns the edited angles back into a rotation.
                Vector3 rot = rectTransform.localRotation.eulerAngles;
                if (DrawFunctions.VectorField(ref rot))
                    rectTransform.localRotation = Quaternion.Euler(rot);

                DrawFunctions.DrawTitle("Scale");
                Vector3 scl = rectTransform.localScale;
                if (DrawFunctions.VectorField(ref scl))
                    rectTransform.localScale = scl;
            }
            else
            {
                _transformLocalMode = GUILayout.Toggle(_transformLocalMode, new GUIContent("LocalSpace", "Local/World Space Toggle"));

                if (_transformLocalMode)
                {
                    DrawFunctions.DrawTitle("Position");
                    Vector3 pos = _transform.localPosition;
                    if (DrawFunctions.VectorField(ref pos))
                        _transform.localPosition = pos;

                    DrawFunctions.DrawTitle("Rotation");
                    Vector3 rot = _transform.localRotation.eulerAngles;
                    if (DrawFunctions.VectorField(ref rot))
                        _transform.localRotation = Quaternion.Euler(rot);
                }
                else
                {
                    // World mode edits position and rotation in world space, independent of any
                    // parent.
                    DrawFunctions.DrawTitle("Position");
                    Vector3 pos = _transform.position;
                    if (DrawFunctions.VectorField(ref pos))
                        _transform.position = pos;

                    DrawFunctions.DrawTitle("Rotation");
                    Vector3 rot = _transform.rotation.eulerAngles;
                    if (DrawFunctions.VectorField(ref rot))
                        _transform.rotation = Quaternion.Euler(rot);
                }

                // Scale stays local in both modes because Unity exposes world scale only as the
                // read-only lossyScale.
                DrawFunctions.DrawTitle("Scale");
                Vector3 scl = _transform.localScale;
                if (DrawFunctions.VectorField(ref scl))
                    _transform.localScale = scl;
            }

            GUILayout.EndVertical();
        }
    }
}
