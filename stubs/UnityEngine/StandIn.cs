// Not a Unity type: the frame loop a host drives in place of the engine (the game's part). It steps the behaviours in
// Unity's order, holds the scene's objects and the input a host feeds, and records what OnGUI draws.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> Previous = new HashSet<KeyCode>();

        /// <summary>What OnGUI drew in the last frame: labels, buttons, boxes and textures (with GUI.color's alpha).</summary>
        public static readonly List<string> Drawn = new List<string>();

        /// <summary>Debug.LogException lines (the exceptions behaviours threw).</summary>
        public static readonly List<string> Log = new List<string>();

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) Held.Add(key); else Held.Remove(key);
        }

        /// <summary>Empties the scene and resets time and input, for a new run in the same process.</summary>
        public static void Reset()
        {
            foreach (var g in Objects.ToList()) Object.Destroy(g);
            Objects.Clear();
            Held.Clear();
            Previous.Clear();
            Time.time = Time.unscaledTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input.mousePosition = Vector3.zero;
            Cursor.visible = false;
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, OnPreCull (cameras), OnGUI, end-of-frame coroutines.</summary>
        public static void Step(float deltaTime)
        {
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.unscaledTime += deltaTime;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in Behaviours()) b.Send("Update");
            foreach (var b in Behaviours()) RunCoroutines(b, false);
            foreach (var b in Behaviours()) b.Send("LateUpdate");
            foreach (var b in Behaviours().Where(b => b.GetComponent<Camera>()?.enabled == true)) b.Send("OnPreCull");
            Drawn.Clear();
            GUI.color = Color.white;
            Event.current = new Event { type = EventType.Repaint, mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };
            foreach (var b in Behaviours()) b.Send("OnGUI");
            foreach (var b in Behaviours()) RunCoroutines(b, true);
            Previous = new HashSet<KeyCode>(Held);
        }

        private static List<MonoBehaviour> Behaviours() =>
            Objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).OfType<MonoBehaviour>()
                .Where(b => b.enabled && !b.destroyed).ToList();

        private static void RunCoroutines(MonoBehaviour b, bool endOfFrame)
        {
            foreach (var c in b.coroutines.ToList())
            {
                if (c.waiting is WaitForEndOfFrame != endOfFrame) continue;
                if (c.waiting is WaitForSeconds && Time.time < c.until) continue;
                if (!Advance(c)) b.coroutines.Remove(c);
            }
        }

        internal static bool Advance(Coroutine c)
        {
            if (!c.routine.MoveNext()) return false;
            c.waiting = c.routine.Current;
            if (c.waiting is WaitForSeconds w) c.until = Time.time + w.seconds;
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Input
    {
        /// <summary>Set by the host.</summary>
        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode k) => StandIn.Held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => StandIn.Held.Contains(k) && !StandIn.Previous.Contains(k);
        public static bool GetKeyUp(KeyCode k) => !StandIn.Held.Contains(k) && StandIn.Previous.Contains(k);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
    }

    /// <summary>
    /// Both sizes can be set by the host in this stub, whereas Unity's are read-only and report the
    /// real window.
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; }
    }

    public static class Application
    {
        public static string unityVersion => "5.6.0f3";
    }

    public static class Debug
    {
        public static void LogException(System.Exception e) => StandIn.Log.Add("Exception: " + e);
        /// <summary>
        /// Both draw calls do nothing here, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color c) { }
    }
}
