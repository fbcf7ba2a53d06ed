using System.Globalization;
using UnityEngine;

namespace Tobii.GameInspector
{
    /// <summary>
    /// Marks the selected object's collider bounds; the camera's object holds it.
    /// </summary>
    public class ShowBounds : MonoBehaviour
    {
        public GameObject BoundsObject;

        /// <summary>
        /// Unity calls OnPostRender only on scripts attached to a camera's object.
        /// </summary>
        private void OnPostRender()
        {
            var collider = BoundsObject != null ? BoundsObject.GetComponent<Collider>() : null;
            if (collider == null) return;
            var b = collider.bounds;
            // Only the diagonal from the min to the max corner is drawn, not the box edges.
            DrawLine(b.min, b.max, Color.white);
        }

        public void DrawLine(Vector3 start, Vector3 end, Color color)
        {
            Debug.DrawLine(start, end, color);
        }
    }

    /// <summary>
    /// The inspector's small IMGUI fields; each returns true when the user changed the value.
    /// </summary>
    public static class DrawFunctions
    {
        public static void DrawTitle(string title, bool inline = false)
        {
            // Inline titles get a fixed width equal to the measured text size, so they do not
            // stretch across the row.
            GUILayout.Label(title, inline ? new[] { GUILayout.Width(GUI.skin.label.CalcSize(new GUIContent(title)).x) } : new GUILayoutOption[0]);
        }

        public static bool Textfield(ref string text)
        {
            var value = GUILayout.TextField(text ?? "");
            var changed = value != text;
            text = value;
            return changed;
        }

        public static bool DrawAndGetFloat(string label, ref float value)
        {
            if (label.Length > 0) DrawTitle(label, true);
            var text = value.ToString(CultureInfo.InvariantCulture);
            // Text that does not parse, such as a lone "-", leaves value unchanged and returns
            // false. The invariant culture always uses '.' as the decimal point.
            if (!Textfield(ref text) || !float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed)) return false;
            value = parsed;
            return true;
        }

        public static bool VectorField(ref Vector2 v) =>
            DrawAndGetFloat("X", ref v.x) | DrawAndGetFloat("Y", ref v.y);

        public static bool VectorField(ref Vector3 v) =>
            DrawAndGetFloat("X", ref v.x) | DrawAndGetFloat("Y", ref v.y) | DrawAndGetFloat("Z", ref v.z);

        public static bool VectorField(ref Vector4 v) =>
            DrawAndGetFloat("X", ref v.x) | DrawAndGetFloat("Y", ref v.y) | DrawAndGetFloat("Z", ref v.z) | DrawAndGetFloat("W", ref v.w);

        public static bool VectorField(ref Color v) =>
            DrawAndGetFloat("R", ref v.r) | DrawAndGetFloat("G", ref v.g) | DrawAndGetFloat("B", ref v.b) | DrawAndGetFloat("A", ref v.a);

        public static void DrawColor(Color color)
        {
            var previous = GUI.contentColor;
            GUI.contentColor = color;
            GUILayout.Box("■");
            GUI.contentColor = previous;
        }
    }

    /// <summary>
    /// A drop-down list: a button showing the current entry that, clicked, lists all entries to pick from.
    /// </summary>
    public class Popup
    {
        private bool _open;

        public int List(int selected, string[] entries, GUIStyle buttonStyle, GUIStyle listStyle)
        {
            // If selected is at or past the end of entries, the button is blank instead of
            // throwing.
            if (GUILayout.Button(entries.Length > selected ? entries[selected] : "", buttonStyle))
            {
                // The open flag lasts across frames and belongs to this instance, so each
                // drop-down needs its own Popup.
                _open = !_open;
            }

            if (!_open) return selected;
            for (var i = 0; i < entries.Length; i++)
            {
                if (GUILayout.Button(entries[i], listStyle))
                {
                    // Picking an entry closes the list, and the remaining entries are not drawn
                    // this frame.
                    _open = false;
                    return i;
                }
            }

            return selected;
        }
    }
}
