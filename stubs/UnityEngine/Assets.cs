// Stand-in for the Unity engine's assets: blank placeholders for art and sound.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

    /// <summary>A blank picture: keeps its size and the bytes loaded into it.</summary>
    public class Texture2D : Texture
    {
        public byte[] Bytes = new byte[0];
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public bool isReadable => true;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        /// <summary>
        /// Stores the bytes undecoded, so width and height stay as constructed and any non-empty
        /// array reports success; Unity decodes the image, resizes the texture and returns false
        /// for data it cannot read.
        /// </summary>
        public bool LoadImage(byte[] data) { Bytes = data ?? new byte[0]; return data != null && data.Length > 0; }
        public void LoadRawTextureData(byte[] data) { Bytes = data; }
        /// <summary>
        /// Returns the loaded bytes unchanged, else a fixed four-byte array, instead of encoding
        /// the pixels as Unity does.
        /// </summary>
        public byte[] EncodeToPNG() { return Bytes.Length > 0 ? Bytes : new byte[] { 0x89, 0x50, 0x4E, 0x47 }; }
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }
        public void Apply() { }
        public void Resize(int w, int h) { width = w; height = h; }
        /// <summary>
        /// Reads give white or default colours and pixel writes are dropped, unlike Unity, where
        /// pixels keep what was set.
        /// </summary>
        public Color GetPixel(int x, int y) { return Color.white; }
        public Color[] GetPixels() { return new Color[width * height]; }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) { return new Color[blockWidth * blockHeight]; }
        public void SetPixel(int x, int y, Color c) { }
        public void SetPixels(Color[] c) { }
        public void ReadPixels(Rect source, int x, int y) { }
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture => new Texture2D(4, 4);
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    /// <summary>Nothing is drawn: a copy between textures keeps nothing.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// Assumes 100 pixels per unit and a centre at the origin whatever the pivot, and the
        /// overload below drops pixelsPerUnit; Unity sizes bounds by both.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    /// <summary>A silent clip; the host may set its length.</summary>
    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples => (int)(length * frequency);
        public int frequency => 44100;
        public int channels => 2;
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; color = source?.color ?? Color.white; name = source?.name ?? ""; }
        public void SetColor(string n, Color c) { if (n == "_Color") color = c; }
        public Color GetColor(string n) { return color; }
        public void SetFloat(string n, float v) { }
        public float GetFloat(string n) { return 0f; }
        public void SetTexture(string n, Texture t) { mainTexture = t; }
    }

    public class RuntimeAnimatorController : Object { }
    public class AnimationClip : Object { public float length { get; set; } }
    public class Font : Object { }
    public class Mesh : Object { }
    public class PhysicsMaterial2D : Object { }
    public class TextAsset : Object
    {
        public string text { get; set; } = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    /// <summary>Resources.Load finds nothing packed with the game: art is not shipped here.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return null; }
        public static Object Load(string path) { return null; }
        public static Object Load(string path, Type type) { return null; }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
