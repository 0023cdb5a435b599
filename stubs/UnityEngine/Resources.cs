// Stand-in for the Unity engine (headless): Resources read from a plain folder; missing art, sound and
// prefabs are blank placeholders named after their path. Textures, sprites and text assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Reads the folder "Resources" at env UNITY_RESOURCES, else next to the program. A file there is a
    /// TextAsset; art, clips and prefabs are placeholders (a prefab is a GameObject outside the scene,
    /// cached per path, so a host may add children/colliders once and every Instantiate clones them).
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static string Root
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                return !string.IsNullOrEmpty(env) ? env : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            }
        }
        static readonly string[] AudioExt = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
        static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif" };

        static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/');
        static string Last(string path) { var p = Norm(path); int i = p.LastIndexOf('/'); return i < 0 ? p : p.Substring(i + 1); }

        // The file at that Resources path, any extension (exact case preferred).
        static string FindFile(string path)
        {
            string p = Norm(path); if (p.Length == 0) return null;
            string dir = Path.Combine(Root, Path.GetDirectoryName(p) ?? ""), name = Path.GetFileName(p);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).ToArray();
            return files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
                ?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                ?? files.FirstOrDefault(f => Path.GetFileName(f) == name);
        }

        // What an untyped load gives: by extension, else by the path's words.
        static Type Kind(string path, string file)
        {
            string ext = file == null ? "" : Path.GetExtension(file).ToLowerInvariant();
            if (AudioExt.Contains(ext)) return typeof(AudioClip);
            if (ImageExt.Contains(ext)) return typeof(Texture2D);
            if (ext == ".prefab") return typeof(GameObject);
            if (file != null && ext.Length > 0) return typeof(TextAsset);
            string p = Norm(path).ToLowerInvariant();
            if (p.Contains("audio") || p.Contains("sound") || p.Contains("bgm") || p.Contains("sfx")) return typeof(AudioClip);
            if (p.Contains("texture") || p.Contains("image") || p.Contains("sprite") || p.Contains("icon") || p.Contains("thumbnail")) return typeof(Texture2D);
            if (file != null) return typeof(TextAsset);
            return typeof(GameObject);
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (type == null) type = typeof(Object);
            string file = FindFile(path);
            if (type == typeof(Object)) type = Kind(path, file);
            if (type == typeof(TextAsset)) return file == null ? null : Cached("text:", path, () => TextAsset.FromFile(file, Last(path)));
            if (typeof(Component).IsAssignableFrom(type))
            {
                var prefab = (GameObject)Load(path, typeof(GameObject));
                return prefab.GetComponent(type);
            }
            // When no file matches, this still returns a blank placeholder for prefabs, sprites,
            // textures, clips and other constructible types, unlike Unity, whose Resources.Load
            // returns null for a path with no asset; only TextAsset loads give null here.
            return Make(path, type, file);
        }
        static Object Cached(string kind, string path, Func<Object> make)
        {
            string key = kind + Norm(path);
            if (!s_cache.TryGetValue(key, out var o) || Object.IsNull(o)) s_cache[key] = o = make();
            return o;
        }
        static Object Make(string path, Type type, string file)
        {
            string name = Last(path);
            if (type == typeof(GameObject)) return Cached("prefab:", path, () => new GameObject(name, false));
            if (type == typeof(Sprite)) return Cached("sprite:", path, () => Sprite.Placeholder(name, file));
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Cached("texture:", path, () => Texture2D.Placeholder(name, file));
            if (type == typeof(AudioClip)) return Cached("clip:", path, () => new AudioClip { name = name, m_length = WavLength(file) });
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                return Cached(type.FullName + ":", path, () => { var o = (Object)Activator.CreateInstance(type); o.name = name; return o; });
            return null;
        }
        static float WavLength(string file)
        {
            try
            {
                // A clip's length is read only from a .wav file's data chunk; any other or missing
                // file gives 1 second, unlike Unity, where length is the clip's real duration.
                if (file == null || !file.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)) return 1f;
                var b = File.ReadAllBytes(file);
                if (b.Length < 44 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return 1f;
                int byteRate = BitConverter.ToInt32(b, 28);
                for (int i = 12; i + 8 <= b.Length;)
                {
                    int size = BitConverter.ToInt32(b, i + 4);
                    if (Encoding.ASCII.GetString(b, i, 4) == "data") return byteRate > 0 ? (float)size / byteRate : 1f;
                    i += 8 + size + (size & 1);
                }
            }
            catch (Exception) { }
            return 1f;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).OfType<T>().ToArray();
        /// <summary>One item per file in that folder (names without extension), as the type asked.</summary>
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, Norm(path));
            if (!Directory.Exists(dir)) return new Object[0];
            var list = new List<Object>();
            foreach (var f in Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
            {
                string item = Norm(path) + "/" + Path.GetFileNameWithoutExtension(f);
                var o = Load(item, type == typeof(Object) ? Kind(item, f) : type);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }
        /// <summary>
        /// Nothing is unloaded and the operation is already done on return, unlike Unity, which
        /// frees unreferenced assets asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.SetDone(); return op; }
    }

    public class TextAsset : Object
    {
        byte[] m_bytes = new byte[0];
        public TextAsset() { }
        internal static TextAsset FromFile(string file, string name) => new TextAsset { name = name, m_bytes = File.ReadAllBytes(file) };
        public byte[] bytes => m_bytes;
        public string text => Networking.DownloadHandler.Decode(m_bytes);
        public override string ToString() => text;
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public class Texture : Object
    {
        internal int m_width, m_height;
        public virtual int width => m_width;
        public virtual int height => m_height;
    }

    /// <summary>Keeps its size; LoadImage reads the PNG/JPEG header for the size.</summary>
    public sealed class Texture2D : Texture
    {
        byte[] m_encoded;
        public Texture2D(int width, int height) { m_width = width; m_height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        internal static Texture2D Placeholder(string name, string file)
        {
            var t = new Texture2D(100, 100) { name = name };
            if (file != null) try { t.LoadImage(File.ReadAllBytes(file)); } catch (Exception) { }
            return t;
        }

        /// <summary>Reads the size from a PNG or JPEG header; returns false for other data.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!ImageSize(data, out int w, out int h)) return false;
            m_width = w; m_height = h; m_encoded = data;
            return true;
        }
        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
                w = h = 8;   // a JPEG whose size we could not read
                return true;
            }
            return false;
        }

        /// <summary>
        /// ReadPixels and Apply do nothing in this stub, unlike Unity, where ReadPixels copies
        /// screen pixels into the texture and Apply uploads the changes to the GPU.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>The image bytes loaded, or a minimal PNG header of this size.</summary>
        public byte[] EncodeToPNG()
        {
            if (m_encoded != null && m_encoded.Length > 0 && m_encoded[0] == 0x89) return m_encoded;
            // Unless PNG bytes were loaded, the result is only a 33-byte PNG signature and header
            // chunk giving the size, with no pixel data, unlike Unity, which encodes the texture's
            // pixels.
            var b = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
            b[16] = (byte)(m_width >> 24); b[17] = (byte)(m_width >> 16); b[18] = (byte)(m_width >> 8); b[19] = (byte)m_width;
            b[20] = (byte)(m_height >> 24); b[21] = (byte)(m_height >> 16); b[22] = (byte)(m_height >> 8); b[23] = (byte)m_height;
            b[24] = 8; b[25] = 6;
            return b;
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.LoadImage(data);
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>
        /// The texture, pivot and pixelsPerUnit are not kept here, unlike Unity, whose sprite
        /// exposes its texture and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { rect = rect, name = texture?.name ?? "" };
        internal static Sprite Placeholder(string name, string file)
        {
            var t = Texture2D.Placeholder(name, file);
            return Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
        }
    }
}
