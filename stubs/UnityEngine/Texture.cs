// Stand-in for the game engine (UnityEngine): textures, sprites and materials. A
// Texture2D keeps its pixels in memory, bottom row first as the engine does (Apply, the upload to
// the graphics card, has nothing to do); LoadImage reads a PNG file's bytes and EncodeToPNG writes
// them (Png.cs). A new texture is transparent black.
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }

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
            if (data.Length < width * height * 4) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < _pixels.Length; i++)
            {
                int o = i * 4;
                _pixels[i] = _format == TextureFormat.ARGB32
                    ? new Color32(data[o + 1], data[o + 2], data[o + 3], data[o])
                    : _format == TextureFormat.BGRA32
                    ? new Color32(data[o + 2], data[o + 1], data[o], data[o + 3])
                    : new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]);
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public class Material : Object { }
}
