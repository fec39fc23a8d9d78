// Stand-in for the rendering assets and renderers (Texture, Texture2D, RenderTexture, Sprite, Material, Shader, Mesh, Font, Renderer and kin, TextMesh, GL): they hold their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum SpriteMeshType { FullRect = 0, Tight = 1 }
	public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

	public class Texture : Object
	{
		protected int m_Width = 2, m_Height = 2;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;
		public float mipMapBias;
		public Vector2 texelSize { get { return new Vector2(1f / width, 1f / height); } }
	}

	// Pixels are held in memory; PNG/JPEG files are read for their size only.
	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		public TextureFormat format = TextureFormat.RGBA32;
		public int mipmapCount { get { return 1; } }
		/// <summary>
		/// mipmapCount is fixed at 1 and isReadable at true, even after Apply with
		/// makeNoLongerReadable, which in Unity makes the pixels unreadable.
		/// </summary>
		public bool isReadable { get { return true; } }

		// Stand-in only: blank placeholders (Resources.Load, asset bundles) are 2x2.
		public Texture2D() { Resize(2, 2); }
		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Resize(width, height); format = textureFormat; }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

		/// <summary>
		/// Each read builds a new 4x4 texture, so two reads give different objects, unlike Unity,
		/// which hands back one built-in texture.
		/// </summary>
		public static Texture2D whiteTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Fill(Color.white, 16)); return t; } }
		public static Texture2D blackTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Fill(Color.black, 16)); return t; } }

		static Color[] Fill(Color c, int n) { Color[] a = new Color[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }

		public bool Resize(int width, int height)
		{
			m_Width = Math.Max(1, width);
			m_Height = Math.Max(1, height);
			m_Pixels = new Color[m_Width * m_Height];
			return true;
		}
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }

		public Color GetPixel(int x, int y)
		{
			// Out-of-range coordinates are always clamped to the edge, ignoring wrapMode, while
			// Unity clamps or repeats them by the texture's wrap mode.
			x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}
		/// <summary>
		/// The nearest pixel is sampled, truncating u*width and v*height, instead of the bilinear
		/// filtering that Unity applies between neighbouring pixels.
		/// </summary>
		public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * m_Width), (int)(v * m_Height)); }
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = color;
		}
		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_Pixels, colors.Length);
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}
		public Color32[] GetPixels32() { Color32[] r = new Color32[m_Pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i]; return r; }
		public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++) m_Pixels[i] = colors[i]; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		/// <summary>
		/// Both ReadPixels overloads leave the pixels unchanged, unlike Unity, which copies them
		/// from the active render target into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

		// Reads the width and height from a PNG or JPEG header; other data answers false and the texture keeps its size.
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int w, h;
			if (!ImageSize(data, out w, out h)) return false;
			// Resize allocates a fresh array, so after a successful load every pixel is a zero
			// Color, unlike Unity, which decodes the image's pixels.
			Resize(w, h);
			return true;
		}

		// A valid PNG of the texture's size (one chunk of stored, uncompressed pixel rows).
		public byte[] EncodeToPNG() { return PngWriter.Write(m_Width, m_Height, m_Pixels); }
		/// <summary>
		/// Both EncodeToJPG overloads return PNG bytes, and quality is ignored, unlike Unity, which
		/// encodes JPEG.
		/// </summary>
		public byte[] EncodeToJPG() { return EncodeToPNG(); }
		public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }

		internal static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte m = d[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
					i += 2 + ((d[i + 2] << 8) | d[i + 3]);
				}
			}
			return false;
		}
	}

	static class PngWriter
	{
		static readonly uint[] s_Crc = MakeCrc();
		static uint[] MakeCrc()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
			return t;
		}

		public static byte[] Write(int w, int h, Color[] pixels)
		{
			var raw = new System.IO.MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[y * w + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			var z = new System.IO.MemoryStream();
			using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			var png = new System.IO.MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			Be(ihdr, 0, (uint)w); Be(ihdr, 4, (uint)h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Be(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

		static void Chunk(System.IO.Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4]; Be(len, 0, (uint)data.Length); s.Write(len, 0, 4);
			byte[] td = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
			Array.Copy(data, 0, td, 4, data.Length);
			s.Write(td, 0, td.Length);
			uint c = 0xFFFFFFFFu;
			foreach (byte b in td) c = s_Crc[(c ^ b) & 0xFF] ^ (c >> 8);
			byte[] crc = new byte[4]; Be(crc, 0, c ^ 0xFFFFFFFFu); s.Write(crc, 0, 4);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		static void EngineReset() { active = null; }
		public int depth;
		public RenderTextureFormat format = RenderTextureFormat.Default;
		public bool IsCreated() { return m_Created; }
		bool m_Created;
		// Stand-in only: blank placeholders are 2x2.
		public RenderTexture() : this(2, 2, 0) { }
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
		public bool Create() { m_Created = true; return true; }
		public void Release() { m_Created = false; }
		public void DiscardContents() { }
		/// <summary>
		/// Each call makes a new texture and ReleaseTemporary does nothing, unlike Unity, which
		/// pools temporary render textures and reuses released ones.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;
		float m_PixelsPerUnit = 100f;

		// Resources.Load and blank placeholders: a 2x2 sprite.
		public Sprite() { m_Texture = new Texture2D(2, 2); m_Rect = new Rect(0f, 0f, 2f, 2f); m_Pivot = new Vector2(1f, 1f); }

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		public Rect textureRect { get { return m_Rect; } }
		public Vector2 textureRectOffset { get { return Vector2.zero; } }
		// Pivot in pixels, as Unity gives it.
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
		public Vector4 border { get; private set; }
		public bool packed { get { return false; } }
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
				Vector3 center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0u, SpriteMeshType.Tight, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (texture == null) return null;
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
			s.border = border;
			s.name = texture.name;
			return s;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		// Any shader name is found: the stand-in has no shader files.
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name)
		{
			int id;
			if (!s_Ids.TryGetValue(name, out id)) { id = s_Ids.Count + 1; s_Ids[name] = id; }
			return id;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			if (source == null) return;
			shader = source.shader; renderQueue = source.renderQueue; name = source.name;
			foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
		}
		// Resources placeholders.
		public Material() { }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetV("_MainTex_ST_offset", Vector2.zero); } set { m_Props["_MainTex_ST_offset"] = value; } }
		public Vector2 mainTextureScale { get { return GetV("_MainTex_ST_scale", Vector2.one); } set { m_Props["_MainTex_ST_scale"] = value; } }

		T GetV<T>(string key, T def) { object v; return m_Props.TryGetValue(key, out v) && v is T ? (T)v : def; }
		public bool HasProperty(string name) { return m_Props.ContainsKey(name); }
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public Color GetColor(string name) { return GetV(name, Color.white); }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public float GetFloat(string name) { return GetV(name, 0f); }
		public void SetInt(string name, int value) { m_Props[name] = (float)value; }
		public int GetInt(string name) { return (int)GetV(name, 0f); }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { return GetV<Texture>(name, null); }
		public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
		public Vector4 GetVector(string name) { return GetV(name, Vector4.zero); }
		public void EnableKeyword(string keyword) { m_Props["kw:" + keyword] = true; }
		public void DisableKeyword(string keyword) { m_Props.Remove("kw:" + keyword); }
		public bool IsKeywordEnabled(string keyword) { return m_Props.ContainsKey("kw:" + keyword); }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals() { }
	}

	public sealed class Font : Object
	{
		public Material material;
		public int fontSize = 14;
		public bool dynamic = true;
		public Font() { }
		public Font(string name) { this.name = name; }
		/// <summary>
		/// Every character is reported as present, unlike Unity, which checks the font's character
		/// set.
		/// </summary>
		public bool HasCharacter(char c) { return true; }
	}

	public class Renderer : Component
	{
		Material m_Shared;
		Material m_Instance;
		bool m_Enabled = true;
		Owner m_Own;

		public Renderer() { m_Own = new Owner(this); }
		// A clone shares the original's material and gets its own copy when it reads material.
		void Own() { if (!Owner.Mine(ref m_Own, this)) m_Instance = null; }

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder;
		public int sortingLayerID;
		public string sortingLayerName = "Default";
		public bool receiveShadows;

		// As in Unity, reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				Own();
				if (m_Instance == null)
				{
					m_Instance = m_Shared != null ? new Material(m_Shared) : new Material((Shader)null) { name = "Default-Material" };
					m_Instance.name = m_Instance.name + " (Instance)";
					m_Shared = m_Instance;
				}
				return m_Instance;
			}
			set { Own(); m_Shared = value; m_Instance = value; }
		}
		public Material sharedMaterial
		{
			get { if (m_Shared == null) m_Shared = new Material((Shader)null) { name = "Default-Material" }; return m_Shared; }
			set { m_Shared = value; m_Instance = null; }
		}
		/// <summary>
		/// Only the first material is kept or returned, so setting several drops the rest, unlike
		/// Unity, which holds one per submesh.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return new[] { sharedMaterial }; } set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }

		// The renderer's local extent, placed and scaled by the transform.
		protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
		public Bounds bounds
		{
			get
			{
				Bounds l = LocalBounds;
				Vector3 s = transform.lossyScale;
				Vector3 size = new Vector3(Mathf.Abs(l.size.x * s.x), Mathf.Abs(l.size.y * s.y), Mathf.Abs(l.size.z * s.z));
				return new Bounds(transform.TransformPoint(l.center), size);
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;
		public SpriteDrawMode drawMode = SpriteDrawMode.Simple;
		public Vector2 size = Vector2.one;
		protected override Bounds LocalBounds
		{
			get
			{
				if (sprite == null) return new Bounds(Vector3.zero, Vector3.zero);
				if (drawMode != SpriteDrawMode.Simple) return new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f));
				return sprite.bounds;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
		/// <summary>
		/// mesh and sharedMesh are the same field, unlike Unity, where reading mesh gives the
		/// filter its own copy of the shared mesh.
		/// </summary>
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];
		Owner m_OwnPositions;
		public LineRenderer() { m_OwnPositions = new Owner(this); }
		Vector3[] Positions { get { if (!Owner.Mine(ref m_OwnPositions, this)) m_Positions = (Vector3[])m_Positions.Clone(); return m_Positions; } }
		public bool useWorldSpace = true;
		public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public bool loop;
		public int positionCount
		{
			get { return Positions.Length; }
			set { Vector3[] p = Positions; Array.Resize(ref p, Math.Max(0, value)); m_Positions = p; }
		}
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= Positions.Length) throw new ArgumentOutOfRangeException("index");
			m_Positions[index] = position;
		}
		public Vector3 GetPosition(int index) { return Positions[index]; }
		public void SetPositions(Vector3[] positions) { Owner.Mine(ref m_OwnPositions, this); m_Positions = (Vector3[])positions.Clone(); }
		public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, Positions.Length); Array.Copy(m_Positions, positions, n); return n; }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f, endWidth = 1f;
		public bool emitting = true;
		public void Clear() { }
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public float characterSize = 1f;
		public Color color = Color.white;
		public TextAnchor anchor;
		public TextAlignment alignment;
	}

	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
	}
}
