// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIContent, GUISkin, GUIStyle, Event): nothing is shown;
// labels, buttons, boxes and textures drawn in OnGUI are recorded in StandIn.Drawn. No control is ever clicked.
namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Used = 12 }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Event
    {
        public static Event current { get; set; } = new Event();
        public EventType type { get; set; } = EventType.Repaint;
        public Vector2 mousePosition { get; set; }
        public void Use() => type = EventType.Used;
    }

    public class GUIContent
    {
        public string text { get; set; }
        public string tooltip { get; set; }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public Texture image { get; set; }
        public override string ToString() => text;
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public Vector2 CalcSize(GUIContent content) => new Vector2((content?.text?.Length ?? 0) * 8 + 8, 20);
    }

    public class GUISkin
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static string tooltip { get; set; } = "";
        public static string GetNameOfFocusedControl() => string.Empty;

        public static void DrawTexture(Rect position, Texture image) =>
            StandIn.Drawn.Add($"texture {image?.name} at {position} alpha {color.a:F2}");

        public static void Box(Rect position, string text) => StandIn.Drawn.Add("box " + text);

        /// <summary>
        /// This stub records the button and always returns false, whereas Unity returns true in the
        /// frame a button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            StandIn.Drawn.Add("button " + text);
            return false;
        }
    }

    public static class GUILayoutUtility
    {
        /// <summary>
        /// This stub always returns this fixed rect, whereas Unity returns the layout rect of the
        /// last control drawn.
        /// </summary>
        public static Rect GetLastRect() => new Rect(0, 0, 1, 1);
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
        public static GUILayoutOption Height(float h) => new GUILayoutOption();

        public static void Label(string text, params GUILayoutOption[] o) => StandIn.Drawn.Add("label " + text);
        public static void Label(GUIContent content, params GUILayoutOption[] o) => Label(content?.text);
        public static void Label(Texture image, params GUILayoutOption[] o) => Label(image?.name);

        public static bool Button(string text, params GUILayoutOption[] o)
        {
            StandIn.Drawn.Add("button " + text);
            return false;
        }

        public static bool Button(GUIContent content, params GUILayoutOption[] o) => Button(content?.text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] o) => Button(text);

        public static void Box(string text, params GUILayoutOption[] o) => StandIn.Drawn.Add("box " + text);
        public static void Box(GUIContent content, params GUILayoutOption[] o) => Box(content?.text);
        public static void Box(Texture image, params GUILayoutOption[] o) => Box(image?.name);

        /// <summary>
        /// This stub always hands back the given value, whereas Unity flips it when the toggle is
        /// clicked.
        /// </summary>
        public static bool Toggle(bool value, string text, params GUILayoutOption[] o)
        {
            StandIn.Drawn.Add("toggle " + text);
            return value;
        }

        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] o) => Toggle(value, content?.text);
        public static string TextField(string text, params GUILayoutOption[] o) => text;
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] o) => scrollPosition;
        public static void EndScrollView() { }
    }
}
