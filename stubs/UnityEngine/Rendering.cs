// Stand-in for Unity's engine: cameras, renderers, materials, shaders, textures, meshes, GUITexture, TextMesh, Terrain.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's rendering classes with plain in-memory data: Camera projects points through
	/// its transform and viewport rect, materials keep per-property dictionaries, and Texture2D
	/// holds a Color array it can encode as PNG.
	/// </summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public bool orthographic;
		public float orthographicSize = 5f;

		public float fov { set { fieldOfView = value; } }

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go != null ? go.GetComponent<Camera>() : null;
			}
		}

		Rect PixelRect()
		{
			return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		}

		/// <summary>
		/// Draws nothing in this stub, unlike Unity, where Render draws the camera's view into its
		/// target.
		/// </summary>
		public void Render()
		{
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect px = PixelRect();
			float aspect = px.width / px.height;
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x, y;
			if (orthographic)
			{
				x = p.x / (orthographicSize * aspect);
				y = p.y / orthographicSize;
			}
			else
			{
				float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				x = p.x / (p.z * tan * aspect);
				y = p.y / (p.z * tan);
			}
			return new Vector3(px.x + (x + 1f) * 0.5f * px.width, px.y + (y + 1f) * 0.5f * px.height, p.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect px = PixelRect();
			float aspect = px.width / px.height;
			float x = (position.x - px.x) / px.width * 2f - 1f, y = (position.y - px.y) / px.height * 2f - 1f;
			if (orthographic)
			{
				Vector3 o = transform.position + transform.rotation * new Vector3(x * orthographicSize * aspect, y * orthographicSize, 0f);
				return new Ray(o, transform.rotation * Vector3.forward);
			}
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Ray(transform.position, transform.rotation * new Vector3(x * tan * aspect, y * tan, 1f).normalized);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		internal Material mat;

		/// <summary>
		/// True whenever the renderer is enabled in this stub, unlike Unity, where some camera must
		/// also see the renderer.
		/// </summary>
		public bool isVisible { get { return enabled; } }

		// Like Unity, the first use of material gives this renderer its own copy.
		public Material material
		{
			get
			{
				if (mat == null)
					mat = new Material(Shader.Find("Diffuse"));
				else if (mat.owner != this)
					mat = new Material(mat);
				mat.owner = this;
				return mat;
			}
			set { mat = value; }
		}

		/// <summary>
		/// Measures a unit cube around the transform in this stub, unlike Unity, which bounds the
		/// renderer's actual mesh in world space.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Vector3 c = transform.position, ext = Vector3.zero;
				Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
				foreach (Vector3 a in axes)
				{
					Vector3 v = transform.TransformPoint(a * 0.5f) - c;
					ext += new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
				}
				return new Bounds(c, ext * 2f);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> all = new Dictionary<string, Shader>();

		/// <summary>
		/// Any name gives a shader in this stub, unlike Unity, which returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!all.TryGetValue(name, out s))
				all[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		internal Renderer owner;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetTexture(string propertyName, Texture value)
		{
			textures[propertyName] = value;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.RGBA32;
		Color[] data;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// The mipmap flag is ignored in this stub, unlike Unity, which allocates a mipmap chain
		/// when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
			this.format = format;
		}

		Color[] Data
		{
			get
			{
				if (data == null)
					data = new Color[width * height];
				return data;
			}
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					r[j * blockWidth + i] = Data[(y + j) * width + x + i];
			return r;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					Data[(y + j) * width + x + i] = colors[j * blockWidth + i];
		}

		// Nothing is rendered here, so the screen or render texture reads as opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height && destY + j < height; j++)
				for (int i = 0; i < (int)source.width && destX + i < width; i++)
					Data[(destY + j) * width + destX + i] = new Color(0f, 0f, 0f, 1f);
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			int bpp = alpha ? 4 : 3;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * bpp];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
					{
						Color c = Data[y * width + x];
						int k = 1 + x * bpp;
						row[k] = ToByte(c.r);
						row[k + 1] = ToByte(c.g);
						row[k + 2] = ToByte(c.b);
						if (alpha)
							row[k + 3] = ToByte(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)width);
			BigEndian(ihdr, 4, (uint)height);
			ihdr[8] = 8;
			ihdr[9] = (byte)(alpha ? 6 : 2);
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float v)
		{
			return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] body)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)body.Length);
			for (int i = 0; i < 4; i++)
				head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + body.Length; i++)
			{
				crc ^= i < 8 ? head[i] : body[i - 8];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, ~crc);
			s.Write(head, 0, 8);
			s.Write(body, 0, body.Length);
			s.Write(tail, 0, 4);
		}
	}

	public class GUIElement : Behaviour
	{
	}

	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public struct TreeInstance
	{
	}

	public class TerrainData : Object
	{
		public TreeInstance[] treeInstances = new TreeInstance[0];
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData = new TerrainData();
		public bool castShadows = true;
		public float basemapDistance = 1000f;
		public float heightmapPixelError = 5f;
		public float detailObjectDistance = 80f;
		public float treeBillboardDistance = 50f;
		public float treeCrossFadeLength = 5f;
		public float treeDistance = 2000f;
	}
}
