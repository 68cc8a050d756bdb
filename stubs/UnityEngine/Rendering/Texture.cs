// Stand-in for Unity's textures (UnityEngine.Texture, Texture2D, RenderTexture, Sprite): CPU-side pixels only; nothing renders into them, so read pixels are transparent black.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int widthValue;
        internal int heightValue;
    }

    public class Texture2D : Texture
    {
        internal Color32[] pixels;

        Texture2D()
        {
            pixels = new Color32[0];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // Unity honours textureFormat and mipChain. Here both are ignored, and pixels are
            // always stored as Color32, one per texel, row by row from the bottom.
            widthValue = Math.Max(0, width);
            heightValue = Math.Max(0, height);
            pixels = new Color32[widthValue * heightValue];
        }

        // Copies a rectangle of the active render target (or the screen); nothing is drawn there, so the pixels
        // read are transparent black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                int ty = destY + y;
                if (ty < 0 || ty >= heightValue) continue;
                for (int x = 0; x < w; x++)
                {
                    int tx = destX + x;
                    if (tx < 0 || tx >= widthValue) continue;
                    pixels[ty * widthValue + tx] = new Color32(0, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Empty, because pixels here exist only on the CPU side. In Unity this uploads them to the
        /// GPU.
        /// </summary>
        public void Apply()
        {
        }

        // A real PNG (8-bit RGBA) of the pixels; Unity's rows run bottom to top, PNG's top to bottom.
        public byte[] EncodeToPNG()
        {
            using MemoryStream raw = new MemoryStream();
            for (int y = heightValue - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < widthValue; x++)
                {
                    Color32 c = pixels[y * widthValue + x];
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                    raw.WriteByte(c.a);
                }
            }
            byte[] compressed;
            using (MemoryStream z = new MemoryStream())
            {
                using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
                    zs.Write(raw.GetBuffer(), 0, (int)raw.Length);
                compressed = z.ToArray();
            }
            using MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)widthValue);
            WriteBigEndian(header, 4, (uint)heightValue);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed);
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteBigEndian(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) typeAndData[i] = (byte)type[i];
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            s.Write(typeAndData, 0, typeAndData.Length);
            byte[] crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32.Compute(typeAndData));
            s.Write(crc, 0, 4);
        }

        static void WriteBigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture activeTexture;

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onReset += () => activeTexture = null;
        }

        internal int depthValue;

        RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            widthValue = width;
            heightValue = height;
            depthValue = depth;
        }

        public static RenderTexture active
        {
            get => activeTexture;
            set => activeTexture = value;
        }

        /// <summary>
        /// Empty here. In Unity this frees the texture's GPU memory.
        /// </summary>
        public void Release()
        {
        }
    }

    public sealed class Sprite : Object
    {
    }

    // CRC-32 (IEEE): PNG chunk checksums and Animator.StringToHash.
    internal static class Crc32
    {
        static readonly uint[] table = MakeTable();

        static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        internal static uint Compute(byte[] data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in data) c = table[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }
    }
}
