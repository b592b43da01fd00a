// Stand-in for the Unity engine's rendering types (renderers, materials, meshes, textures and the
// asset types the code only names). Nothing is drawn: the stored values are what the code reads.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
	public enum PrimitiveType { Cube }
	public enum TextureFormat { Alpha8, ARGB4444, RGB24, RGBA32, ARGB32, DXT1, DXT5 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextAlignment { Left, Center, Right }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Shader : Object { }
	public class Font : Object { }
	public class Flare : Object { }
	public class TextAsset : Object { }
	public class TerrainData : Object { }
	public class PhysicMaterial : Object { }

	public class Renderer : Component
	{
		Material _material;

		public bool enabled { get; set; } = true;

		// Reading material makes this renderer its own copy of the shared one, once; a renderer
		// always has one, so without a material it gets a blank one of its own.
		public Material material
		{
			get
			{
				if (_material == null || !ReferenceEquals(_material.owner, this))
				{
					_material = _material == null ? new Material() : new Material(_material);
					_material.owner = this;
				}
				return _material;
			}
			set { _material = value; }
		}

		public Material sharedMaterial
		{
			get { return _material; }
			set { _material = value; }
		}

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		// World box: the mesh bounds scaled by lossyScale around transform.position (rotation ignored).
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Vector3 p = transform.position;
				if (mf == null || mf.sharedMesh == null) return new Bounds(p, Vector3.zero);
				Vector3 s = transform.lossyScale;
				Bounds b = mf.sharedMesh.bounds;
				Vector3 size = Vector3.Scale(b.size, s);
				return new Bounds(p + Vector3.Scale(b.center, s), new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		internal object owner;
		Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

		public Color color { get; set; } = Color.white;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			_textures = new Dictionary<string, Texture>(source._textures);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
		}

		// A blank material named after the file.
		internal static Material LoadFromFile(string path)
		{
			return File.Exists(path) ? new Material { name = Path.GetFileNameWithoutExtension(path) } : null;
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return _textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return _offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }
	}

	public class Mesh : Object
	{
		internal object owner;
		Vector3[] _vertices = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Vector2[] _uv2 = new Vector2[0];

		public Bounds bounds { get; set; }

		public Mesh()
		{
		}

		Mesh(Mesh source)
		{
			name = source.name;
			_vertices = source._vertices;
			_uv = source._uv;
			_uv2 = source._uv2;
			bounds = source.bounds;
		}

		// Unit quad centred on 0 in the xy plane: corners bottom-left, bottom-right, top-left, top-right.
		public static Mesh CreateQuad()
		{
			Mesh m = new Mesh { name = "Quad" };
			m.vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
			m.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
			return m;
		}

		internal Mesh Copy() { return new Mesh(this); }

		// The arrays are handed out and taken in as copies; setting vertices recomputes bounds.
		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set
			{
				_vertices = (Vector3[])value.Clone();
				if (_vertices.Length == 0) { bounds = new Bounds(); return; }
				Vector3 lo = _vertices[0], hi = _vertices[0];
				foreach (Vector3 v in _vertices)
				{
					lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
					hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
				}
				bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}

		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = (Vector2[])value.Clone(); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])_uv2.Clone(); }
			set { _uv2 = (Vector2[])value.Clone(); }
		}
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;

		// Reading mesh makes this filter its own copy of the shared mesh, once.
		public Mesh mesh
		{
			get
			{
				if (_mesh != null && !ReferenceEquals(_mesh.owner, this))
				{
					_mesh = _mesh.Copy();
					_mesh.owner = this;
				}
				return _mesh;
			}
			set { _mesh = value; }
		}

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set { _mesh = value; }
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			mipmapCount = 1;
			if (mipmap)
				for (int s = Math.Max(width, height); s > 1; s >>= 1) mipmapCount++;
		}

		// A PNG or JPG file decoded by StbImageSharp; null if there is no file.
		internal static Texture2D LoadFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlueAlpha);
			Texture2D t = new Texture2D(image.Width, image.Height, TextureFormat.ARGB32, false);
			t.name = Path.GetFileNameWithoutExtension(path);
			Color[] p = t.Pixels;
			// The file's rows run from the top, the texture's from the bottom.
			for (int y = 0; y < t.height; y++)
				for (int x = 0; x < t.width; x++)
				{
					int i = ((t.height - 1 - y) * t.width + x) * 4;
					p[y * t.width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
				}
			return t;
		}

		// The pixel array (rows from the bottom), made on first use at the current size.
		Color[] Pixels
		{
			get
			{
				if (_pixels == null || _pixels.Length != width * height) _pixels = new Color[width * height];
				return _pixels;
			}
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] p = Pixels, r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(p, (y + j) * width + x, r, j * blockWidth, blockWidth);
			return r;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
		{
			return GetPixels(x, y, blockWidth, blockHeight);
		}

		public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, colors.Length); }

		public void Apply() { }

		public void Apply(bool updateMipmaps) { }

		// Only the PNG signature and header, enough to carry the size.
		public byte[] EncodeToPNG()
		{
			byte[] b = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 0, 0, 0, 0, 0 };
			for (int i = 0; i < 4; i++)
			{
				b[16 + i] = (byte)(width >> (24 - 8 * i));
				b[20 + i] = (byte)(height >> (24 - 8 * i));
			}
			return b;
		}
	}

	// An Ogg movie: its Vorbis stream is the sound, and it plays for that stream's length of game time.
	public class MovieTexture : Texture
	{
		float _start;
		bool _playing;

		public AudioClip audioClip { get; private set; }
		public bool isReadyToPlay { get { return true; } }
		public bool isPlaying { get { return _playing && Time.time - _start < audioClip.length; } }

		internal static MovieTexture LoadFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			AudioClip clip = AudioClip.LoadFromFile(path);
			return new MovieTexture { name = clip.name, audioClip = clip };
		}

		public void Play()
		{
			_start = Time.time;
			_playing = true;
		}

		public void Stop() { _playing = false; }
	}
}
