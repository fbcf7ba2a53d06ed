// Stand-in for UnityEngine's assets and UI objects as the plug-in touches them (textures, sprites, materials, audio,
// canvases, asset bundles, attributes).
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }

        /// <summary>Takes the size from a PNG header; the pixels are not decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            // Any array of 24 or more bytes loads here, PNG or not; Unity's LoadImage returns
            // false for data it cannot decode.
            if (data == null || data.Length < 24) return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class Shader : Object
    {
    }

    public class AudioClip : Object
    {
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public bool GetData(float[] data, int offset) => true;
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public class AnimationCurve
    {
        public float Evaluate(float time) => 0;
    }

    public class UnityException : Exception
    {
    }

    public class AssetBundle : Object
    {
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) => binary == null ? null : new AssetBundle();
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public RenderMode renderMode { get; set; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector3 anchoredPosition3D { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 pivot { get; set; }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => false;
    }
}
