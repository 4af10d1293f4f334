// Stand-in for Unity's art assets (UnityEngine.Texture, Texture2D, Sprite, Material, Shader, Font, TextAsset): blank placeholders that hold what is set on them.
using System;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public bool isReadable { get; private set; } = true;

        // Takes the picture's size from its PNG or JPEG header; the pixels themselves are not decoded (nothing is drawn).
        public bool LoadImage(byte[] data)
        {
            if (!ReadImageSize(data, out int w, out int h))
            {
                // Unity also falls back to an 8x8 texture when the data cannot be read, but fills
                // it with a question-mark image; here its pixels read back as all zero.
                width = height = 8;
                pixels = null;
                return false;
            }
            width = w;
            height = h;
            pixels = null;
            return true;
        }

        // A PNG of the texture's size and pixels (rows from the top, as PNG keeps them), written by BigGustave.
        public byte[] EncodeToPNG()
        {
            Color[] c = GetPixels();
            BigGustave.PngBuilder png = BigGustave.PngBuilder.Create(width, height, true);
            for (int i = 0; i < c.Length; i++)
                png.SetPixel(new BigGustave.Pixel(Byte(c[i].r), Byte(c[i].g), Byte(c[i].b), Byte(c[i].a), false), i % width, height - 1 - i / width);
            return png.Save();
        }

        static byte Byte(float v) => (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);

        public Color[] GetPixels()
        {
            // Unity throws UnityException for an unreadable texture; this stub throws
            // InvalidOperationException, so a catch clause written for one misses the other.
            if (!isReadable) throw new InvalidOperationException("Texture '" + name + "' is not readable");
            return (Color[])(pixels ?? new Color[width * height]).Clone();
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != width * height)
                throw new ArgumentException("SetPixels: array size does not match the texture size");
            pixels = (Color[])colors.Clone();
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            if (makeNoLongerReadable) { isReadable = false; pixels = null; }
        }

        static bool ReadImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d != null && d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte marker = d[i + 1];
                int len = (d[i + 2] << 8) | d[i + 3];
                bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (sof)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>
        /// The pivot is ignored here; Unity stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null here, whatever the name; Unity returns null when no shader by that name
        /// exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material() { color = Color.white; }
        public Material(Shader shader) : this() { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
        }

        public Shader shader { get; set; }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }
    }

    public class Font : Object { }

    public class TextAsset : Object
    {
        public TextAsset() { text = string.Empty; bytes = new byte[0]; }
        public TextAsset(byte[] bytes) { this.bytes = bytes ?? new byte[0]; text = new UTF8Encoding(false).GetString(StripBom(this.bytes)); }

        public string text { get; }
        public byte[] bytes { get; }

        static byte[] StripBom(byte[] b) =>
            b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? b[3..] : b;

        public override string ToString() => text;
    }
}
