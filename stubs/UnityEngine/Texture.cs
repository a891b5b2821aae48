// Stand-in for the engine's textures (UnityEngine): Texture2D holds real pixels and writes real PNG files.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, ARGB32 = 5 }

	public class Texture : Object
	{
		protected int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format = TextureFormat.ARGB32;

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[width * height];
		}

		// Pixels outside the texture repeat it.
		int Index(int x, int y) { return ((y % h + h) % h) * w + (x % w + w) % w; }

		public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		/// <summary>
		/// This stub has no mipmaps, so it returns the full-size pixels for any level, while Unity
		/// returns that level's pixels.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return GetPixels(); }
		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
		public void SetPixels(Color[] colors, int miplevel) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		/// <summary>
		/// This stub keeps pixels only in memory, so Apply has nothing to do, while Unity uploads
		/// them to the graphics card here.
		/// </summary>
		public void Apply() { }

		// The copy made by Object.Instantiate gets its own pixels.
		internal Texture2D Copy()
		{
			Texture2D t = (Texture2D)MemberwiseClone();
			t.pixels = (Color[])pixels.Clone();
			t.objName = name + "(Clone)";
			return t;
		}

		static byte Byte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

		// An 8-bit RGBA PNG, rows from the top (the texture's rows count from the bottom).
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + w * 4];
				for (int y = h - 1; y >= 0; y--)
				{
					for (int x = 0; x < w; x++)
					{
						Color c = pixels[y * w + x];
						row[1 + x * 4] = Byte(c.r);
						row[2 + x * 4] = Byte(c.g);
						row[3 + x * 4] = Byte(c.b);
						row[4 + x * 4] = Byte(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)w);
			BigEndian(ihdr, 4, (uint)h);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static uint[] crcTable;
		static uint Crc(byte[] b)
		{
			if (crcTable == null)
			{
				crcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					crcTable[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte x in b) crc = crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[12 + data.Length];
			BigEndian(b, 0, (uint)data.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			Array.Copy(data, 0, b, 8, data.Length);
			byte[] crcPart = new byte[4 + data.Length];
			Array.Copy(b, 4, crcPart, 0, crcPart.Length);
			BigEndian(b, 8 + data.Length, Crc(crcPart));
			s.Write(b, 0, b.Length);
		}
	}

	public class RenderTexture : Texture
	{
		public bool isCubemap, isPowerOfTwo;

		/// <summary>
		/// This stub ignores depth, while Unity uses it as the bit count of the texture's depth
		/// buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			w = width;
			h = height;
		}
	}

	// A placeholder movie: it has length 0, so it is never playing.
	public class MovieTexture : Texture
	{
		public bool loop;
		public bool isPlaying { get { return false; } }
		public void Play() { }
	}
}
