// Stand-in for the Unity engine's renderer: cameras with a plain pinhole model looking along +z,
// materials as named colours, and textures that hold pixels; Render fills with the background colour.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> _cameras = new List<Camera>();
        public float fieldOfView = 60f, orthographicSize = 5f;
        public Color backgroundColor = Color.black;
        public RenderTexture targetTexture;
        internal override void OnAttach() => _cameras.Add(this);

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => _cameras.Find(c => c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public float aspect => (float)Screen.width / Screen.height;
        private float HalfHeight => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        /// <summary>
        /// Only the camera's position is used, so rotation and orthographicSize have no effect,
        /// unlike Unity, which projects through the camera's full transform and projection; a depth
        /// within 1e-5 of zero is divided as 1e-5.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            float z = Math.Abs(d.z) < 1e-5f ? 1e-5f : d.z;
            return new Vector3(0.5f + d.x / (z * HalfHeight * aspect) / 2f, 0.5f + d.y / (z * HalfHeight) / 2f, d.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v) =>
            transform.position + new Vector3((v.x - 0.5f) * 2f * v.z * HalfHeight * aspect, (v.y - 0.5f) * 2f * v.z * HalfHeight, v.z);

        /// <summary>
        /// Draws no scene objects, unlike Unity: the target texture is only filled with the
        /// background colour, and without a target nothing happens.
        /// </summary>
        public void Render()
        {
            if (targetTexture != null) Array.Fill(targetTexture._pixels, backgroundColor);
        }
    }

    public static class RenderSettings
    {
        public static Color fogColor = Color.white;
        public static Material skybox;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source) { name = source.name; foreach (var p in source._colors) _colors[p.Key] = p.Value; }
        public void SetColor(string property, Color value) => _colors[property] = value;
        public Color GetColor(string property) => _colors.TryGetValue(property, out var c) ? c : Color.white;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    }

    /// <summary>material gives this renderer its own copy on first use, as in Unity.</summary>
    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] private bool _ownMaterial;
        public Material material
        {
            get
            {
                if (!_ownMaterial) { sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial); _ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; _ownMaterial = true; }
        }
    }

    public class Sprite : Object { }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>Linear between keys, flat outside them.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public enum RenderTextureFormat { ARGB32 }
    public enum TextureFormat { ARGB32 }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        internal readonly Color[] _pixels;
        public int width { get; }
        public int height { get; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height;
            _pixels = new Color[width * height];
        }
        /// <summary>
        /// Frees nothing in this stub, unlike Unity, which releases the texture's GPU memory.
        /// </summary>
        public void Release() { }
    }

    public class Texture2D : Object
    {
        private readonly Color[] _pixels;
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>Copies the rectangle of the active render texture to (x, y).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < rt.width && sy < rt.height && dx < width && dy < height) _pixels[dy * width + dx] = rt._pixels[sy * rt.width + sx];
                }
        }

        /// <summary>
        /// Uploads nothing in this stub, unlike Unity, which sends pixel changes to the GPU;
        /// EncodeToPNG reads the pixel array directly.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int i = 0; i < _pixels.Length; i++)
            {
                var c = _pixels[i];
                data[i * 4] = (byte)(Mathf.Clamp01(c.r) * 255); data[i * 4 + 1] = (byte)(Mathf.Clamp01(c.g) * 255);
                data[i * 4 + 2] = (byte)(Mathf.Clamp01(c.b) * 255); data[i * 4 + 3] = (byte)(Mathf.Clamp01(c.a) * 255);
            }
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(data, width, height, ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }
}
