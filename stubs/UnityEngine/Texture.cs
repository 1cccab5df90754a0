// Stand-in for the Unity engine: textures keep their pixels (row 0 at the bottom, as in Unity) and encode real PNGs.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
        RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31,
        PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA8 = 47, ASTC_RGB_4x4 = 48,
    }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, RGB565 = 4, ARGB4444 = 5 }

    public class Texture : Object
    {
        [NonSerialized] internal int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public Vector2 texelSize => new Vector2(m_Width > 0 ? 1f / m_Width : 0, m_Height > 0 ? 1f / m_Height : 0);
    }

    public sealed class Texture2D : Texture
    {
        [NonSerialized] Color32[] m_Pixels;
        [NonSerialized] TextureFormat m_Format;
        [NonSerialized] bool m_Mip;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = Math.Max(0, width); m_Height = Math.Max(0, height);
            m_Format = textureFormat; m_Mip = mipChain;
            m_Pixels = new Color32[m_Width * m_Height];
            // Unity fills a new texture with a grey-ish white; keep it opaque white.
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(255, 255, 255, 255);
        }

        public TextureFormat format => m_Format;
        public int mipmapCount => m_Mip ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(m_Width, m_Height)), 2)) : 1;
        public bool isReadable => true;
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.Fill(new Color32(0, 0, 0, 0)); return t; } }

        void Fill(Color32 c) { for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = c; }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * m_Width), (int)(v * m_Height));
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }
        public Color[] GetPixels() => GetPixels(0, 0, m_Width, m_Height);
        public Color[] GetPixels(int miplevel) => GetPixels();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public Color32[] GetPixels32(int miplevel) => GetPixels32();
        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) => SetPixels(x, y, blockWidth, blockHeight, colors);
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length < m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }
        public void SetPixels32(Color32[] colors, int miplevel) => SetPixels32(colors);

        // Nothing is drawn headless: the screen reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, new Color32(0, 0, 0, 255));
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color32[width * height]; return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { m_Format = format; m_Mip = hasMipMap; return Resize(width, height); }
        public void Compress(bool highQuality) { }

        public byte[] GetRawTextureData()
        {
            var b = new byte[m_Pixels.Length * 4];
            for (int i = 0; i < m_Pixels.Length; i++) { b[i * 4] = m_Pixels[i].r; b[i * 4 + 1] = m_Pixels[i].g; b[i * 4 + 2] = m_Pixels[i].b; b[i * 4 + 3] = m_Pixels[i].a; }
            return b;
        }
        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < m_Pixels.Length && i * 4 + 3 < data.Length; i++)
                m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        public byte[] EncodeToPNG() => Png.Encode(m_Width, m_Height, m_Pixels);
        // Headless simplification: JPG requests get the same picture as PNG bytes.
        public byte[] EncodeToJPG() => EncodeToPNG();
        public byte[] EncodeToJPG(int quality) => EncodeToPNG();

        // PNG is decoded for real (8-bit grey/RGB/RGBA/palette, not interlaced); JPEG gives its size with grey pixels.
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 8) return false;
            if (Png.TryDecode(data, out int w, out int h, out Color32[] px))
            {
                m_Width = w; m_Height = h; m_Pixels = px; m_Format = TextureFormat.RGBA32;
                return true;
            }
            if (Png.TryJpegSize(data, out w, out h))
            {
                m_Width = w; m_Height = h; m_Format = TextureFormat.RGB24;
                m_Pixels = new Color32[w * h];
                for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(128, 128, 128, 255);
                return true;
            }
            // Unity shows a small red-question-mark texture on failure.
            m_Width = 8; m_Height = 8; m_Pixels = new Color32[64];
            for (int i = 0; i < 64; i++) m_Pixels[i] = new Color32(255, 0, 0, 255);
            return false;
        }

        internal Texture2D Copy()
        {
            var t = new Texture2D(m_Width, m_Height, m_Format, m_Mip) { name = name };
            Array.Copy(m_Pixels, t.m_Pixels, m_Pixels.Length);
            return t;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public static RenderTexture active { get; set; }
        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        [NonSerialized] Texture2D m_Texture;
        [NonSerialized] Rect m_Rect;
        [NonSerialized] Vector2 m_Pivot;
        [NonSerialized] float m_PixelsPerUnit = 100;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : string.Empty };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) => Create(texture, rect, pivot, pixelsPerUnit);

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public Vector4 border => Vector4.zero;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0));
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    // PNG writing and reading (zlib through ZLibStream, CRC-32 by hand).
    internal static class Png
    {
        static readonly uint[] s_Crc = MakeCrc();
        static uint[] MakeCrc()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }
        static uint Crc(byte[] buf, int off, int len)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = 0; i < len; i++) c = s_Crc[(c ^ buf[off + i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) buf[i] = (byte)type[i];
            Array.Copy(data, 0, buf, 4, data.Length);
            WriteBE(s, (uint)data.Length);
            s.Write(buf, 0, buf.Length);
            WriteBE(s, Crc(buf, 0, buf.Length));
        }
        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static uint ReadBE(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);

        // 8-bit RGBA; pixel rows are bottom-up in Unity, top-down in PNG.
        internal static byte[] Encode(int w, int h, Color32[] px)
        {
            var raw = new byte[(w * 4 + 1) * h];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[y * w + x];
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; raw[o++] = c.a;
                }
            }
            byte[] z;
            using (var ms = new MemoryStream())
            {
                using (var zs = new ZLibStream(ms, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
                z = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var ihdr = new byte[13];
                ihdr[0] = (byte)(w >> 24); ihdr[1] = (byte)(w >> 16); ihdr[2] = (byte)(w >> 8); ihdr[3] = (byte)w;
                ihdr[4] = (byte)(h >> 24); ihdr[5] = (byte)(h >> 16); ihdr[6] = (byte)(h >> 8); ihdr[7] = (byte)h;
                ihdr[8] = 8; ihdr[9] = 6; ihdr[10] = 0; ihdr[11] = 0; ihdr[12] = 0;
                WriteChunk(png, "IHDR", ihdr);
                WriteChunk(png, "IDAT", z);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        internal static bool TryDecode(byte[] b, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            if (b.Length < 33 || b[0] != 137 || b[1] != 80 || b[2] != 78 || b[3] != 71) return false;
            w = (int)ReadBE(b, 16); h = (int)ReadBE(b, 20);
            int depth = b[24], colorType = b[25], interlace = b[28];
            var idat = new MemoryStream();
            byte[] palette = null, trns = null;
            int pos = 8;
            while (pos + 8 <= b.Length)
            {
                int len = (int)ReadBE(b, pos);
                string type = System.Text.Encoding.ASCII.GetString(b, pos + 4, 4);
                if (pos + 8 + len > b.Length) break;
                if (type == "IDAT") idat.Write(b, pos + 8, len);
                else if (type == "PLTE") { palette = new byte[len]; Array.Copy(b, pos + 8, palette, 0, len); }
                else if (type == "tRNS") { trns = new byte[len]; Array.Copy(b, pos + 8, trns, 0, len); }
                else if (type == "IEND") break;
                pos += 12 + len;
            }
            px = new Color32[w * h];
            int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (depth != 8 || interlace != 0 || channels == 0)
            {
                // Unsupported layout: keep the size, grey pixels.
                for (int i = 0; i < px.Length; i++) px[i] = new Color32(128, 128, 128, 255);
                return true;
            }
            byte[] raw;
            idat.Position = 0;
            using (var zs = new ZLibStream(idat, CompressionMode.Decompress))
            using (var outMs = new MemoryStream()) { zs.CopyTo(outMs); raw = outMs.ToArray(); }
            int stride = w * channels;
            var prev = new byte[stride];
            var cur = new byte[stride];
            int p = 0;
            for (int y = 0; y < h && p < raw.Length; y++)
            {
                int filter = raw[p++];
                for (int i = 0; i < stride; i++)
                {
                    int x = p + i < raw.Length ? raw[p + i] : 0;
                    int a = i >= channels ? cur[i - channels] : 0, up = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    switch (filter)
                    {
                        case 1: x += a; break;
                        case 2: x += up; break;
                        case 3: x += (a + up) / 2; break;
                        case 4:
                            int pa = Math.Abs(up - c), pb = Math.Abs(a - c), pc = Math.Abs(a + up - 2 * c);
                            x += pa <= pb && pa <= pc ? a : pb <= pc ? up : c;
                            break;
                    }
                    cur[i] = (byte)x;
                }
                p += stride;
                int row = h - 1 - y;
                for (int xx = 0; xx < w; xx++)
                {
                    int o = xx * channels;
                    Color32 col;
                    switch (colorType)
                    {
                        case 0: col = new Color32(cur[o], cur[o], cur[o], 255); break;
                        case 2: col = new Color32(cur[o], cur[o + 1], cur[o + 2], 255); break;
                        case 3:
                            int idx = cur[o];
                            col = palette != null && idx * 3 + 2 < palette.Length
                                ? new Color32(palette[idx * 3], palette[idx * 3 + 1], palette[idx * 3 + 2], trns != null && idx < trns.Length ? trns[idx] : (byte)255)
                                : new Color32(0, 0, 0, 255);
                            break;
                        case 4: col = new Color32(cur[o], cur[o], cur[o], cur[o + 1]); break;
                        default: col = new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]); break;
                    }
                    px[row * w + xx] = col;
                }
                var t = prev; prev = cur; cur = t;
            }
            return true;
        }

        internal static bool TryJpegSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            int pos = 2;
            while (pos + 9 < b.Length)
            {
                if (b[pos] != 0xFF) { pos++; continue; }
                int marker = b[pos + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = b[pos + 5] << 8 | b[pos + 6];
                    w = b[pos + 7] << 8 | b[pos + 8];
                    return w > 0 && h > 0;
                }
                int len = b[pos + 2] << 8 | b[pos + 3];
                pos += 2 + len;
            }
            return false;
        }
    }
}
