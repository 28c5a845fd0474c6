// Stand-in for the game engine (UnityEngine): textures, sprites, materials and text assets. A
// Texture2D keeps its pixels in memory, bottom row first as the engine does (Apply, the upload to
// the graphics card, has nothing to do); LoadImage reads a PNG file's bytes and EncodeToPNG writes
// them (Png.cs). A new texture is transparent black.
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] _pixels;
        private TextureFormat _format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            _format = textureFormat;
            _pixels = new Color32[width * height];
        }

        public Color GetPixel(int x, int y) { return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { _pixels[y * width + x] = color; }
        public Color[] GetPixels() { return _pixels.Select(p => (Color)p).ToArray(); }
        public void SetPixels(Color[] colors) { _pixels = colors.Select(c => (Color32)c).ToArray(); }

        public void Apply() { }

        /// <summary>Replaces size and pixels with the PNG's; false, leaving the texture as it was, when the bytes are not a PNG it reads.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            Color32[] pixels;
            if (!Png.Decode(data, out w, out h, out pixels)) return false;
            width = w;
            height = h;
            _pixels = pixels;
            _format = TextureFormat.RGBA32;
            return true;
        }

        public byte[] EncodeToPNG() { return Png.Encode(width, height, _pixels); }

        /// <summary>Pixels in the texture's format, bottom row first.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            int size = _format == TextureFormat.RGB24 ? 3 : 4;
            if (data.Length < width * height * size) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < _pixels.Length; i++)
            {
                int o = i * size;
                switch (_format)
                {
                    case TextureFormat.RGB24: _pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
                    case TextureFormat.ARGB32: _pixels[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
                    case TextureFormat.BGRA32: _pixels[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
                    default: _pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
                }
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>In pixels from the rectangle's lower left corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>pivot is given relative to the rectangle (0.5, 0.5 its centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Material : Object { }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public byte[] bytes { get { return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); } }
    }
}
