// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture and TextureFormat. Images are not
// decoded: LoadImage takes the size from the PNG, JPEG or GIF header. Pixels set or read through the pixel
// calls are kept (blank until set); EncodeToPNG writes them as a real PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA1 = 46, ETC2_RGBA8 = 47
	}

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class RenderTexture : Texture
	{
		internal Color m_Clear;

		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Texture2D : Texture
	{
		private Color[] m_Pixels;
		private byte[] m_Raw;
		private readonly bool m_MipChain;

		public TextureFormat format { get; private set; }
		public int mipmapCount { get { return m_MipChain ? (int)Math.Floor(Math.Log(Math.Max(width, height), 2)) + 1 : 1; } }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
			m_MipChain = mipChain;
		}

		private Color[] Pixels { get { return m_Pixels ?? (m_Pixels = new Color[width * height]); } }

		private void Reset(int w, int h)
		{
			width = w;
			height = h;
			m_Pixels = null;
			m_Raw = null;
		}

		public Color GetPixel(int x, int y)
		{
			x = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(x, 0, width - 1) : ((x % width) + width) % width;
			y = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(y, 0, height - 1) : ((y % height) + height) % height;
			return m_Pixels == null ? new Color(0, 0, 0, 0) : m_Pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				Pixels[y * width + x] = color;
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * width - 0.5f, y = v * height - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}

		/// <summary>
		/// miplevel is ignored in GetPixels and SetPixels, so both always work on the full-size
		/// level, unlike Unity, where a higher level has fewer pixels.
		/// </summary>
		public Color[] GetPixels(int miplevel = 0) { return (Color[])Pixels.Clone(); }

		public void SetPixels(Color[] colors, int miplevel = 0)
		{
			if (colors.Length != width * height)
				throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available in the source array.");
			m_Pixels = (Color[])colors.Clone();
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			// Unity copies the pixels read from the active RenderTexture, or from the screen when
			// none is active; this stub fills the area with the target's clear colour, or black,
			// and ignores source.x and source.y.
			Color c = RenderTexture.active != null ? RenderTexture.active.m_Clear : Color.black;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, c);
		}

		/// <summary>
		/// Apply does nothing here, unlike Unity, which uploads the pixels to the GPU; reads in
		/// this stub see SetPixel changes at once, with or without Apply.
		/// </summary>
		public void Apply() { }

		/// <summary>
		/// Unity compresses the texture and changes its format to a DXT one; this stub leaves the
		/// pixels and format unchanged.
		/// </summary>
		public void Compress(bool highQuality) { }

		public bool LoadImage(byte[] data)
		{
			int w, h;
			bool jpeg;
			if (!ReadImageSize(data, out w, out h, out jpeg))
			{
				Reset(8, 8);
				return false;
			}
			Reset(w, h);
			format = jpeg ? TextureFormat.RGB24 : TextureFormat.ARGB32;
			return true;
		}

		private static bool ReadImageSize(byte[] b, out int w, out int h, out bool jpeg)
		{
			w = h = 0;
			jpeg = false;
			if (b == null || b.Length < 24)
				return false;
			if (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
				h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
			}
			else if (b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
			{
				w = b[6] | b[7] << 8;
				h = b[8] | b[9] << 8;
			}
			else if (b[0] == 0xFF && b[1] == 0xD8)
			{
				jpeg = true;
				for (int p = 2; p + 9 < b.Length; p += 2 + (b[p + 2] << 8 | b[p + 3]))
				{
					while (p < b.Length && b[p] == 0xFF && b[p + 1] == 0xFF)
						p++;
					int marker = b[p + 1];
					if (b[p] != 0xFF)
						return false;
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = b[p + 5] << 8 | b[p + 6];
						w = b[p + 7] << 8 | b[p + 8];
						break;
					}
				}
			}
			return w > 0 && h > 0;
		}

		private string ChannelOrder
		{
			get
			{
				switch (format)
				{
					case TextureFormat.Alpha8: return "a";
					case TextureFormat.RGB24: return "rgb";
					case TextureFormat.RGBA32: return "rgba";
					case TextureFormat.ARGB32: return "argb";
					case TextureFormat.BGRA32: return "bgra";
					default: return null;
				}
			}
		}

		private int RawSize
		{
			get
			{
				int blocks = ((width + 3) / 4) * ((height + 3) / 4);
				switch (format)
				{
					case TextureFormat.DXT5: case TextureFormat.ETC2_RGBA8: return blocks * 16;
					case TextureFormat.DXT1: case TextureFormat.ETC_RGB4: case TextureFormat.ETC2_RGB: case TextureFormat.ETC2_RGBA1: return blocks * 8;
					case TextureFormat.PVRTC_RGB2: case TextureFormat.PVRTC_RGBA2: return Math.Max(width * height / 4, 32);
					case TextureFormat.PVRTC_RGB4: case TextureFormat.PVRTC_RGBA4: return Math.Max(width * height / 2, 32);
					case TextureFormat.ARGB4444: case TextureFormat.RGBA4444: case TextureFormat.RGB565: return width * height * 2;
					default: return width * height * ChannelOrder.Length;
				}
			}
		}

		/// <summary>
		/// With a mip chain, Unity's raw data holds every mip level; here RawSize counts only the
		/// top level, in both this method and the size check of LoadRawTextureData.
		/// </summary>
		public byte[] GetRawTextureData()
		{
			string order = ChannelOrder;
			if (order == null)
				return m_Raw != null ? (byte[])m_Raw.Clone() : new byte[RawSize];
			byte[] data = new byte[RawSize];
			Color[] px = Pixels;
			for (int i = 0, o = 0; i < px.Length; i++)
				foreach (char ch in order)
					data[o++] = (byte)(Mathf.Clamp01(ch == 'r' ? px[i].r : ch == 'g' ? px[i].g : ch == 'b' ? px[i].b : px[i].a) * 255f + 0.5f);
			return data;
		}

		public void LoadRawTextureData(byte[] data)
		{
			if (data.Length < RawSize)
				throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
			string order = ChannelOrder;
			if (order == null)
			{
				m_Raw = (byte[])data.Clone();
				return;
			}
			Color[] px = Pixels;
			for (int i = 0, o = 0; i < px.Length; i++)
			{
				Color c = new Color(0, 0, 0, 1);
				foreach (char ch in order)
				{
					float v = data[o++] / 255f;
					if (ch == 'r') c.r = v; else if (ch == 'g') c.g = v; else if (ch == 'b') c.b = v; else c.a = v;
				}
				px[i] = c;
			}
		}

		public byte[] EncodeToPNG()
		{
			Color[] px = Pixels;
			byte[] rows = new byte[height * (1 + width * 4)];
			for (int y = 0, o = 0; y < height; y++)
			{
				rows[o++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color c = px[(height - 1 - y) * width + x];
					rows[o++] = (byte)(Mathf.Clamp01(c.r) * 255f + 0.5f);
					rows[o++] = (byte)(Mathf.Clamp01(c.g) * 255f + 0.5f);
					rows[o++] = (byte)(Mathf.Clamp01(c.b) * 255f + 0.5f);
					rows[o++] = (byte)(Mathf.Clamp01(c.a) * 255f + 0.5f);
				}
			}
			MemoryStream idat = new MemoryStream();
			using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Optimal, true))
				z.Write(rows, 0, rows.Length);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, width);
			BigEndian(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", idat.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		public byte[] EncodeToJPG()
		{
			throw new NotSupportedException("Texture2D.EncodeToJPG: the engine stand-in has no JPEG encoder; use EncodeToPNG.");
		}

		private static void BigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			BigEndian(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			Array.Copy(data, 0, chunk, 8, data.Length);
			BigEndian(chunk, 8 + data.Length, (int)Crc32.Compute(chunk, 4, data.Length + 4));
			s.Write(chunk, 0, chunk.Length);
		}
	}
}
