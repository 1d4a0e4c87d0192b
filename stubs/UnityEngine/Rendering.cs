// Stand-in for the engine: rendering types that keep what is set on them and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
		public Vector2[] uv { get; set; }
		public Vector3[] normals { get; set; }
		public Color[] colors { get; set; }
		public int[] triangles { get; set; }
		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = m_vertices[0], max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
		/// <summary>
		/// Leaves the normals as they are in this stub, unlike Unity, which computes them from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool receiveShadows { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 s = t.lossyScale;
				Bounds local = LocalBounds();
				Vector3 size = Vector3.Scale(local.size, s);
				// Scales the local box by lossyScale but ignores rotation in this stub, unlike
				// Unity, where a rotated object's world bounds grow to enclose the turned box.
				return new Bounds(t.position + Vector3.Scale(local.center, s), new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
			}
		}

		internal virtual Bounds LocalBounds()
		{
			TextMesh tm = GetComponent<TextMesh>();
			if (tm != null)
				return tm.LocalBounds();
			MeshFilter mf = GetComponent<MeshFilter>();
			if (mf != null && mf.sharedMesh != null)
				return mf.sharedMesh.bounds;
			return new Bounds();
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		internal override Bounds LocalBounds() => sprite != null ? sprite.bounds : new Bounds();
	}

	public sealed class ParticleSystemRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[0];
		public void SetVertexCount(int count) => Array.Resize(ref m_positions, Math.Max(0, count));
		public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
		internal override void OnCloned() { m_positions = (Vector3[])m_positions.Clone(); }
	}

	public sealed class TrailRenderer : Renderer { }

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			name = source.name;
		}
		internal Shader shader { get; set; }
		public Texture mainTexture { get; set; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		Shader(string n) { name = n; }
		public static Shader Find(string name)
		{
			if (!s_shaders.TryGetValue(name, out Shader s))
				s_shaders[name] = s = new Shader(name);
			return s;
		}
	}

	public class Texture : Object
	{
		internal int m_width, m_height;
		public int width => m_width;
		public int height => m_height;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
	}

	public sealed class Texture2D : Texture
	{
		Color32[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		Color32[] Pixels
		{
			get
			{
				if (m_pixels == null)
				{
					m_pixels = new Color32[Math.Max(0, m_width * m_height)];
					for (int i = 0; i < m_pixels.Length; i++)
						m_pixels[i] = new Color32(255, 255, 255, 255);
				}
				return m_pixels;
			}
		}

		public Color32[] GetPixels32() => (Color32[])Pixels.Clone();
		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != m_width * m_height)
				throw new ArgumentException("Array size must be at least width*height");
			m_pixels = (Color32[])colors.Clone();
		}
		public void SetPixel(int x, int y, Color color)
		{
			// Writes outside the texture are dropped here, unlike Unity, which clamps or repeats
			// the coordinate according to the wrap mode.
			if (x < 0 || y < 0 || x >= m_width || y >= m_height)
				return;
			Pixels[y * m_width + x] = color;
		}
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			Color32[] px = Pixels;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = m_height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < m_width; x++)
					{
						Color32 c = px[y * m_width + x];
						z.WriteByte(c.r); z.WriteByte(c.g); z.WriteByte(c.b); z.WriteByte(c.a);
					}
				}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, m_width);
			BigEndian(ihdr, 4, m_height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++)
				head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] c = new byte[4];
			BigEndian(c, 0, (int)~crc);
			s.Write(c, 0, 4);
		}
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_width = width;
			m_height = height;
		}
		public bool isPowerOfTwo { get; set; }
		public bool Create() => true;
		public void Release() { }
	}

	public sealed class Sprite : Object
	{
		Sprite() { }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 pivot { get; private set; }
		internal float pixelsPerUnit { get; private set; }
		public Vector4 border { get; private set; }
		public Bounds bounds
		{
			get
			{
				Vector2 size = rect.size / pixelsPerUnit;
				Vector2 c = (rect.size * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(c, new Vector3(size.x, size.y, 0.2f));
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0u, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (texture == null)
				return null;
			return new Sprite
			{
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit,
				border = border,
			};
		}
	}

	public sealed class Font : Object
	{
		internal const int DefaultSize = 64;
		public Material material { get; } = new Material(Shader.Find("GUI/Text Shader"));
		// Fixed metrics: every glyph advances half the line height.
		internal static float Advance(char c) => c > 10000 ? 1f : 0.5f;
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
		public TextAlignment alignment { get; set; } = TextAlignment.Left;
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public FontStyle fontStyle { get; set; }
		public bool richText { get; set; } = true;

		internal override void OnAdded() => gameObject.AddComponent<MeshRenderer>();

		internal Bounds LocalBounds()
		{
			string s = text ?? "";
			if (richText && s.IndexOf('<') >= 0)
				s = System.Text.RegularExpressions.Regex.Replace(s, "</?(b|i|size|color|material|quad)(=[^>]*)?>", "");
			if (s.Length == 0)
				return new Bounds();
			float line = characterSize * 0.1f * Font.DefaultSize;
			string[] lines = s.Split('\n');
			float w = 0f;
			foreach (string l in lines)
			{
				float lw = 0f;
				foreach (char c in l)
					if (c != '\r')
						lw += Font.Advance(c) * line;
				w = Math.Max(w, lw);
			}
			float h = line * (1f + (lines.Length - 1) * lineSpacing);
			int col = (int)anchor % 3, row = (int)anchor / 3;
			return new Bounds(new Vector3(w * (0.5f - col * 0.5f), -h * (0.5f - row * 0.5f), 0f), new Vector3(w, h, 0f));
		}
	}

	public sealed class ParticleSystem : Component
	{
		internal static readonly List<ParticleSystem> s_all = new List<ParticleSystem>();
		List<Particle> m_particles = new List<Particle>();

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float rotation { get; set; }
			public float size { get; set; }
			public Color32 color { get; set; }
			public float startLifetime { get; set; }
			public float lifetime { get; set; }
		}

		public bool enableEmission { get; set; } = true;
		public int maxParticles { get; set; } = 1000;
		/// <summary>
		/// Lifetime and size are fixed read-only values in this stub, unlike Unity, where they can
		/// be set.
		/// </summary>
		public float startLifetime { get; } = 5f;
		public float startSize { get; } = 1f;
		public int particleCount => m_particles.Count;

		internal override void OnAdded()
		{
			if (GetComponent<Renderer>() == null)
				gameObject.AddComponent<ParticleSystemRenderer>();
			s_all.Add(this);
		}
		internal override void OnCloned()
		{
			m_particles = new List<Particle>(m_particles);
			s_all.Add(this);
		}

		public void Emit(Particle particle)
		{
			if (m_particles.Count < maxParticles)
				m_particles.Add(particle);
		}
		public void SetParticles(Particle[] particles, int size)
		{
			m_particles.Clear();
			for (int i = 0; i < Math.Min(size, Math.Min(particles.Length, maxParticles)); i++)
				m_particles.Add(particles[i]);
		}

		internal static void SimulateAll(float dt)
		{
			s_all.RemoveAll(p => p.m_destroyed);
			foreach (ParticleSystem ps in s_all)
				if (ps.m_go.activeInHierarchy)
					ps.Simulate(dt);
		}
		/// <summary>
		/// Particles only move along their velocity and age out, and no new ones are emitted here,
		/// unlike Unity, which emits by the system's settings and applies its modules.
		/// </summary>
		void Simulate(float dt)
		{
			for (int i = m_particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_particles[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0f)
				{
					m_particles.RemoveAt(i);
					continue;
				}
				p.position += p.velocity * dt;
				m_particles[i] = p;
			}
		}
	}
}
