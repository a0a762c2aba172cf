// Stand-in for the Unity engine: renderers, meshes, materials, sprites and textures (stored, nothing drawn; PNG files real).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _material;
		internal Vector3 size;

		public bool enabled { get; set; } = true;
		public Material material { get => _material ?? (_material = new Material()); set => _material = value; }
		/// <summary>
		/// Uses the stored size times world scale and ignores rotation, not the mesh as in Unity.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.Scale(Size(), Collider.WorldScale(transform)));
		internal virtual Vector3 Size() => size;
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		/// <summary>
		/// Sizes a sprite at a fixed 100 pixels per unit, where Unity uses the sprite's own
		/// pixels-per-unit.
		/// </summary>
		internal override Vector3 Size() => sprite == null ? size : new Vector3(sprite.rect.width / 100f, sprite.rect.height / 100f, 0f);
	}

	public class LineRenderer : Renderer
	{
		internal readonly Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();

		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public void RecalculateNormals() { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Never gives null: any name yields a new shader, where Unity returns null for an unknown
		/// one.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}

	public class Sprite : Object
	{
		Texture2D _texture;

		internal Sprite() { }

		public Texture2D texture => _texture ?? (_texture = new Texture2D(0, 0));
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
			new Sprite { _texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] pixels = new Color[0];

		internal Texture2D() { }
		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		void Resize(int w, int h)
		{
			width = Math.Max(0, w);
			height = Math.Max(0, h);
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public void Apply() { }

		// Takes the size from a PNG header; the pixels are left blank.
		public bool LoadImage(byte[] data)
		{
			byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
			// Accepts only PNG data; Unity's LoadImage also reads JPG.
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (data[i] != sig[i]) return false;
			Resize(BigEndian(data, 16), BigEndian(data, 20));
			return true;
		}
		static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

		// An 8-bit RGBA PNG of the stored pixels; rows run top to bottom, so y is flipped.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					raw.WriteByte(Byte(c.r)); raw.WriteByte(Byte(c.g)); raw.WriteByte(Byte(c.b)); raw.WriteByte(Byte(c.a));
				}
			}
			byte[] rows = raw.ToArray();
			var z = new MemoryStream();
			z.WriteByte(0x78); z.WriteByte(0x9C);
			using (var d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(rows, 0, rows.Length);
			uint a = 1, b = 0;
			foreach (byte v in rows) { a = (a + v) % 65521; b = (b + a) % 65521; }
			WriteInt(z, (int)(b << 16 | a));

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var hdr = new MemoryStream();
			WriteInt(hdr, width); WriteInt(hdr, height);
			hdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", hdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte Byte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		static void WriteInt(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte v in body)
			{
				crc ^= v;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(s, data.Length);
			s.Write(body, 0, body.Length);
			WriteInt(s, (int)~crc);
		}
	}
}
