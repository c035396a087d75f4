// Stands in for the Unity engine: the drawing, sound and physics components, which keep their values (no renderer),
// the camera, textures and immediate-mode GUI labels.
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Encodes an all-white image of this size, not the texture's pixels as Unity does.
        /// </summary>
        public byte[] EncodeToJPG(int quality = 75)
        {
            var pixels = new byte[width * height * 4];
            System.Array.Fill(pixels, (byte)255);
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream, quality);
                return stream.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public Texture2D texture { get; private set; }

        public float pixelsPerUnit { get; private set; }

        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
            var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
            return new Sprite { rect = rect, texture = texture, pixelsPerUnit = pixelsPerUnit, bounds = new Bounds(center, size) };
        }
    }

    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    public class Renderer : Component
    {
        public bool enabled { get => _enabled; set => _enabled = value; }

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public Bounds bounds
        {
            get
            {
                var size = sprite == null ? Vector3.zero : sprite.bounds.size;
                var scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), size.z * Mathf.Abs(scale.z)));
            }
        }
    }

    public class Animator : Behaviour
    {
        private System.Collections.Generic.Dictionary<string, int> _ints = new System.Collections.Generic.Dictionary<string, int>();
        private System.Collections.Generic.Dictionary<string, bool> _bools = new System.Collections.Generic.Dictionary<string, bool>();

        /// <summary>
        /// A trigger here stays set until SetBool clears it; Unity resets it once a transition
        /// consumes it.
        /// </summary>
        public void SetTrigger(string name) => _bools[name] = true;

        public void SetBool(string name, bool value) => _bools[name] = value;

        public bool GetBool(string name) => _bools.TryGetValue(name, out var value) && value;

        public void SetInteger(string name, int value) => _ints[name] = value;

        public int GetInteger(string name) => _ints.TryGetValue(name, out var value) ? value : 0;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying never turns false here; in Unity it does when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class Camera : Behaviour
    {
        public static Camera main => EngineHost.MainCamera();

        public float orthographicSize { get; set; } = 5f;

        public float aspect => Screen.width / (float)Screen.height;

        public int pixelHeight => Screen.height;
    }

    public enum Space
    {
        World,
        Self
    }

    public class RectOffset
    {
        public int left { get; set; }

        public int right { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }

        public int fontSize { get; set; }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) => EngineHost.Labels.Add(text);
    }
}
