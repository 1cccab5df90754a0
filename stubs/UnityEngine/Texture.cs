// Stand-in for the Unity engine: textures keep their pixels (row 0 at the bottom, as in Unity) and encode real PNGs.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3, RGBA32 = 4,
    }

    public class Texture : Object
    {
        [NonSerialized] internal int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public sealed class Texture2D : Texture
    {
        [NonSerialized] Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// The format, mip-chain and linear arguments are ignored: pixels are always held as 8-bit
        /// RGBA, whereas Unity keeps the requested format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = Math.Max(0, width); m_Height = Math.Max(0, height);
            m_Pixels = new Color32[m_Width * m_Height];
            // Unity fills a new texture with a grey-ish white; keep it opaque white.
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(255, 255, 255, 255);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }

        // Nothing is drawn headless: the screen reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        /// <summary>
        /// The source rectangle's x and y and the mip-map flag are ignored. Unity reads the screen
        /// from that position.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, new Color32(0, 0, 0, 255));
        }

        /// <summary>
        /// Empty here, because SetPixel already writes into the stored pixels. In Unity, Apply
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG() => Png.Encode(m_Width, m_Height, m_Pixels);

        // PNG and JPEG give their size with grey pixels (nothing reads a loaded picture's pixels).
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 8) return false;
            if (Png.TrySize(data, out int w, out int h) || Png.TryJpegSize(data, out w, out h))
            {
                m_Width = w; m_Height = h;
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
            var t = new Texture2D(m_Width, m_Height) { name = name };
            Array.Copy(m_Pixels, t.m_Pixels, m_Pixels.Length);
            return t;
        }
    }

    public sealed class Sprite : Object
    {
        [NonSerialized] Texture2D m_Texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>
        /// Only the texture and its name are kept. The rect, pivot and pixels-per-unit are dropped,
        /// unlike Unity, whose sprite exposes them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { m_Texture = texture, name = texture != null ? texture.name : string.Empty };

        public Texture2D texture => m_Texture;
    }

    // PNG writing (zlib through ZLibStream, CRC-32 by hand) and the size of PNG and JPEG pictures.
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

        internal static bool TrySize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b.Length < 33 || b[0] != 137 || b[1] != 80 || b[2] != 78 || b[3] != 71) return false;
            w = (int)ReadBE(b, 16); h = (int)ReadBE(b, 20);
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
