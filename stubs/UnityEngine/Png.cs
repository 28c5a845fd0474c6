// Stand-in for the game engine's image codec (UnityEngine): PNG files. Read: 8 or 16 bits per
// sample, grey, grey with alpha, RGB, RGBA, and 8-bit palette images (with their tRNS alpha), not
// interlaced, with all five row filters. Written: 8-bit RGBA, unfiltered rows. Pixels are given
// bottom row first, as the engine's textures keep them.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Decode walks the chunks by their big-endian length fields, taking size and format from IHDR,
    /// colors from PLTE and tRNS, and appending every IDAT body to one zlib stream that must
    /// inflate to at least one filter byte plus one row of samples per image row. Rows are
    /// unfiltered in file order, each against the row decoded before it, and stored from the top of
    /// the pixel array down. Encode reverses this, giving each row filter byte 0, and WriteChunk
    /// frames IHDR, IDAT and IEND with a CRC taken over type and body.
    /// </summary>
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        internal static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            // Only PNG bytes are read: the engine's LoadImage also takes JPG, which gives false
            // here.
            if (data == null || data.Length < 8 || !data.Take(8).SequenceEqual(Signature)) return false;
            int depth = 0, colorType = 0, interlace = 0;
            byte[] palette = new byte[0], alpha = new byte[0];
            var compressed = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int length = ReadInt(data, pos), body = pos + 8;
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                if (body + length > data.Length) return false;
                if (type == "IHDR")
                {
                    width = ReadInt(data, body);
                    height = ReadInt(data, body + 4);
                    depth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "PLTE") palette = data.Skip(body).Take(length).ToArray();
                else if (type == "tRNS") alpha = data.Skip(body).Take(length).ToArray();
                else if (type == "IDAT") compressed.Write(data, body, length);
                else if (type == "IEND") break;
                pos = body + length + 4;
            }
            int channels = colorType == 0 || colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 2 ? 3 : colorType == 6 ? 4 : 0;
            // Interlaced images give false here, though the engine reads them.
            if (width <= 0 || height <= 0 || channels == 0 || interlace != 0 || depth != 8 && (depth != 16 || colorType == 3)) return false;

            int sample = depth / 8, bpp = channels * sample, stride = width * bpp;
            var raw = new byte[(stride + 1) * height];
            compressed.Position = 0;
            try
            {
                using (var z = new ZLibStream(compressed, CompressionMode.Decompress)) z.ReadExactly(raw);
            }
            catch (Exception e) when (e is InvalidDataException || e is EndOfStreamException)
            {
                return false;
            }

            pixels = new Color32[width * height];
            byte[] previous = new byte[stride], row = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, row, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? row[i - bpp] : 0, b = previous[i], c = i >= bpp ? previous[i - bpp] : 0;
                    int predicted = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
                    row[i] = (byte)(row[i] + predicted);
                }
                for (int x = 0; x < width; x++)
                {
                    int o = x * bpp;
                    byte s0 = row[o], s1 = channels > 1 ? row[o + sample] : s0, s2 = channels > 2 ? row[o + 2 * sample] : s0;
                    Color32 px;
                    if (colorType == 3)
                    {
                        int p = s0 * 3;
                        px = p + 2 < palette.Length ? new Color32(palette[p], palette[p + 1], palette[p + 2], s0 < alpha.Length ? alpha[s0] : (byte)255) : new Color32(0, 0, 0, 255);
                    }
                    else if (colorType == 0) px = new Color32(s0, s0, s0, 255);
                    else if (colorType == 4) px = new Color32(s0, s0, s0, s1);
                    else px = new Color32(s0, s1, s2, colorType == 6 ? row[o + 3 * sample] : (byte)255);
                    pixels[(height - 1 - y) * width + x] = px;
                }
                byte[] swap = previous;
                previous = row;
                row = swap;
            }
            return true;
        }

        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                var line = new byte[width * 4 + 1];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        line[1 + x * 4] = c.r;
                        line[2 + x * 4] = c.g;
                        line[3 + x * 4] = c.b;
                        line[4 + x * 4] = c.a;
                    }
                    z.Write(line, 0, line.Length);
                }
            }
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            var png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static int ReadInt(byte[] d, int o) { return d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]; }

        private static void WriteInt(byte[] d, int o, int v)
        {
            d[o] = (byte)(v >> 24);
            d[o + 1] = (byte)(v >> 16);
            d[o + 2] = (byte)(v >> 8);
            d[o + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            var chunk = new byte[body.Length + 12];
            WriteInt(chunk, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            body.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < body.Length + 8; i++) crc = CrcTable[(crc ^ chunk[i]) & 0xFF] ^ (crc >> 8);
            WriteInt(chunk, body.Length + 8, (int)~crc);
            s.Write(chunk, 0, chunk.Length);
        }
    }
}
