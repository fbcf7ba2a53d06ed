// Stand-in for the NGUI widgets (UIWidget, UISprite, UILabel, UIPanel), TextMeshPro, UnityEngine.UI/Events and the
// inspector attributes, with the members the plug-in calls.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha { get; set; } = 1;
    public float finalAlpha { get; set; } = 1;
    public Color color { get; set; } = Color.white;
    public int width { get; set; }
    public int height { get; set; }
}

public class UISprite : UIWidget
{
    public Sprite sprite2D { get; set; }
    /// <summary>
    /// Empty in this stub; NGUI's MakePixelPerfect resizes the widget to its sprite's native pixel
    /// size.
    /// </summary>
    public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
    public bool isVisible => enabled && alpha > 0;
    public void Show() => enabled = true;
    public void Hide() => enabled = false;
}

public class UIPanel : MonoBehaviour
{
    public float alpha { get; set; } = 1;
}

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Bounds bounds { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        public event Action Listeners;
        public void Invoke() => Listeners?.Invoke();
    }
}

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; }
    }

    public class GUILayer : Behaviour
    {
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;
        public SpaceAttribute(float height = 8) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
