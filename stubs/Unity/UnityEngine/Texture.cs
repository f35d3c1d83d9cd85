// Stand-in for UnityEngine's art: Texture, Texture2D, Sprite and AudioClip hold their sizes; a Texture2D holds pixels and writes them as PNG.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5,
	}

	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
	}

	/// <summary>Pixels are kept bottom row first, as in Unity; a new or resized texture is clear. Nothing is drawn, so ReadPixels reads black.</summary>
	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

		internal Texture2D() { }

		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != width * height) { m_Pixels = new Color[width * height]; }
				return m_Pixels;
			}
		}

		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height) { throw new ArgumentException("Texture rectangle is out of bounds"); }
			var block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++) { Array.Copy(Pixels, (y + row) * width + x, block, row * blockWidth, blockWidth); }
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < width * height) { throw new ArgumentException("Array size must be at least width*height"); }
			Array.Copy(colors, Pixels, width * height);
		}

		/// <summary>Sends the pixels to the graphics card: there is none, so nothing more is done.</summary>
		public void Apply() { }

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_Pixels = null;
			return true;
		}

		/// <summary>Reads the given rectangle of the screen (or RenderTexture.active) into the texture at (destX, destY): black, as nothing is drawn.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, height); y++)
			{
				for (int x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, width); x++) { Pixels[y * width + x] = Color.black; }
			}
		}

		/// <summary>Takes the size of a PNG image; its pixels stay blank, as all art here is a placeholder. False if it is not a PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') { return false; }
			Resize(BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20)));
			return true;
		}

		/// <summary>A PNG of the pixels: 8-bit RGBA, top row first, deflated with zlib.</summary>
		public byte[] EncodeToPNG()
		{
			var image = new MemoryStream();
			using (var zlib = new ZLibStream(image, CompressionLevel.Optimal, true))
			{
				for (int y = height - 1; y >= 0; y--)
				{
					zlib.WriteByte(0);
					for (int x = 0; x < width; x++)
					{
						Color32 c = Pixels[y * width + x];
						zlib.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
					}
				}
			}
			var header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			header[9] = 6;
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", image.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>Length, type, data and the CRC-32 of type and data.</summary>
		static void WriteChunk(Stream png, string type, byte[] data)
		{
			var chunk = new byte[data.Length + 12];
			BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			data.CopyTo(chunk, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < chunk.Length - 4; i++)
			{
				crc ^= chunk[i];
				for (int bit = 0; bit < 8; bit++) { crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1; }
			}
			BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(chunk.Length - 4), ~crc);
			png.Write(chunk, 0, chunk.Length);
		}
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) { return new Sprite(); }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
	}
}
