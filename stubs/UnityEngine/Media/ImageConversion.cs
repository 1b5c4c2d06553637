// Stand-in for UnityEngine.ImageConversion (headless; not Unity's code): a PNG encoder and decoder written from the PNG
// specification, with zlib from System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ImageConversion
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] CrcTable = new uint[256];

        static ImageConversion()
        {
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                CrcTable[n] = c;
            }
        }

        static uint Crc(byte[] data, int offset, int count)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++) c = CrcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static void WriteUInt(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static uint ReadUInt(byte[] b, int i) => (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var chunk = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 0);
            Array.Copy(data, 0, chunk, 4, data.Length);
            WriteUInt(s, (uint)data.Length);
            s.Write(chunk, 0, chunk.Length);
            WriteUInt(s, Crc(chunk, 0, chunk.Length));
        }

        /// An 8-bit RGBA PNG of the texture (top row first, as PNG stores it).
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var header = new MemoryStream();
            WriteUInt(header, (uint)w);
            WriteUInt(header, (uint)h);
            // Always writes 8-bit RGBA (colour type 6), whatever the texture holds. Unity's
            // EncodeToPNG leaves out the alpha channel for an RGB24 texture.
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);

            var raw = new byte[h * (1 + w * 4)];
            for (int row = 0, o = 0; row < h; row++)
            {
                raw[o++] = 0;
                int y = h - 1 - row;
                for (int x = 0; x < w; x++)
                {
                    var p = tex.pixels[y * w + x];
                    raw[o++] = p.r; raw[o++] = p.g; raw[o++] = p.b; raw[o++] = p.a;
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

            var png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// Decodes a PNG (grey, RGB, palette, grey+alpha or RGBA; 8 or 16 bits; not interlaced) into the texture,
        /// which takes the image's size. False, leaving the texture as it was, when the data is no such PNG.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            // Only PNG is read here, while Unity's LoadImage also takes JPG data. markNonReadable
            // is ignored, so the texture stays readable; Unity drops the texture's CPU-side copy
            // when that argument is true.
            try { return Decode(tex, data); }
            catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is InvalidDataException || e is OverflowException) { return false; }
        }

        static bool Decode(Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 8) return false;
            for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return false;
            int w = 0, h = 0, depth = 0, colorType = -1;
            byte[] palette = null, alphas = null;
            var idat = new MemoryStream();
            bool ended = false;
            for (int pos = 8; pos + 12 <= data.Length && !ended;)
            {
                int len = checked((int)ReadUInt(data, pos));
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                if (Crc(data, pos + 4, len + 4) != ReadUInt(data, pos + 8 + len)) return false;
                int d = pos + 8;
                switch (type)
                {
                    case "IHDR":
                        w = (int)ReadUInt(data, d); h = (int)ReadUInt(data, d + 4);
                        depth = data[d + 8]; colorType = data[d + 9];
                        if (data[d + 10] != 0 || data[d + 11] != 0 || data[d + 12] != 0) return false;
                        break;
                    case "PLTE": palette = data.AsSpan(d, len).ToArray(); break;
                    case "tRNS": alphas = data.AsSpan(d, len).ToArray(); break;
                    case "IDAT": idat.Write(data, d, len); break;
                    case "IEND": ended = true; break;
                }
                pos += 12 + len;
            }
            int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (!ended || w <= 0 || h <= 0 || channels == 0 || !(depth == 8 || depth == 16 && colorType != 3) || colorType == 3 && palette == null)
                return false;

            int bpp = channels * depth / 8, stride = w * bpp;
            var raw = new byte[h * (stride + 1)];
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0, n;
                while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
                if (read < raw.Length) return false;
            }

            var img = new byte[h * stride];
            for (int row = 0; row < h; row++)
            {
                int filter = raw[row * (stride + 1)], src = row * (stride + 1) + 1, o = row * stride;
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? img[o + i - bpp] : 0, b = row > 0 ? img[o + i - stride] : 0, c = i >= bpp && row > 0 ? img[o + i - bpp - stride] : 0;
                    int x = raw[src + i];
                    img[o + i] = (byte)(filter switch
                    {
                        0 => x,
                        1 => x + a,
                        2 => x + b,
                        3 => x + (a + b) / 2,
                        4 => x + Paeth(a, b, c),
                        _ => throw new InvalidDataException("PNG filter type " + filter)
                    });
                }
            }

            var pixels = new Color32[w * h];
            int step = depth / 8;
            for (int row = 0; row < h; row++)
                for (int x = 0; x < w; x++)
                {
                    int s = row * stride + x * bpp;
                    byte S(int k) => img[s + k * step];
                    Color32 p = colorType switch
                    {
                        0 => new Color32(S(0), S(0), S(0), 255),
                        2 => new Color32(S(0), S(1), S(2), 255),
                        3 => new Color32(palette[S(0) * 3], palette[S(0) * 3 + 1], palette[S(0) * 3 + 2], alphas != null && S(0) < alphas.Length ? alphas[S(0)] : (byte)255),
                        4 => new Color32(S(0), S(0), S(0), S(1)),
                        _ => new Color32(S(0), S(1), S(2), S(3))
                    };
                    pixels[(h - 1 - row) * w + x] = p;
                }
            tex.Allocate(w, h);
            tex.pixels = pixels;
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}
