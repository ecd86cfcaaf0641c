// Stand-in for the Unity engine: materials, shaders, textures, renderers, meshes and lights (values are kept; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		ARGB1555 = 6
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Color> s_GlobalColors = new Dictionary<string, Color>();

		/// <summary>Any shader can be found: a Shader of that name is returned.</summary>
		public static Shader Find(string name)
		{
			// Each call makes a new Shader, so two finds of one name give different objects,
			// unlike Unity, which returns the one loaded shader or null.
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}

		public static void SetGlobalColor(string propertyName, Color color)
		{
			s_GlobalColors[propertyName] = color;
		}

		/// <summary>
		/// Always true here; in Unity it is false when the shader cannot run on the current
		/// graphics hardware.
		/// </summary>
		public bool isSupported { get { return true; } }
	}

	public class Texture : Object
	{
		internal int texWidth;
		internal int texHeight;
	}

	public sealed class Texture2D : Texture
	{
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is not kept here, unlike Unity, where it sets the depth buffer bits
		/// of the texture.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			texWidth = width;
			texHeight = height;
		}

		public RenderTextureFormat format { get; set; }

		public bool useMipMap { get; set; }
	}

	/// <summary>Keeps its shader and the colours and textures set on it.</summary>
	public class Material : Object
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<string, Color> pair in source.colors)
			{
				colors[pair.Key] = pair.Value;
			}
			foreach (KeyValuePair<string, Texture> pair in source.textures)
			{
				textures[pair.Key] = pair.Value;
			}
		}

		/// <summary>A material from shader source: the shader gets the quoted name that follows the Shader keyword.</summary>
		public Material(string contents)
		{
			shader = Shader.Find(ShaderNameIn(contents));
		}

		public Shader shader { get; set; }

		public Color color
		{
			get
			{
				Color value;
				return colors.TryGetValue("_Color", out value) ? value : Color.white;
			}
			set { colors["_Color"] = value; }
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			textures[propertyName] = texture;
		}

		private static string ShaderNameIn(string contents)
		{
			if (contents == null)
			{
				return string.Empty;
			}
			int keyword = contents.IndexOf("Shader", System.StringComparison.Ordinal);
			int open = keyword < 0 ? -1 : contents.IndexOf('"', keyword);
			int close = open < 0 ? -1 : contents.IndexOf('"', open + 1);
			// When no quoted name follows the keyword the name is empty, and Shader.Find here
			// still returns a shader of that name.
			return close < 0 ? string.Empty : contents.Substring(open + 1, close - open - 1);
		}
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; }

		public Vector2[] uv { get; set; }

		public Color[] colors { get; set; }

		public int[] triangles { get; set; }

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_Mesh;

		/// <summary>The filter's own mesh, made on first access when none is set.</summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
				}
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}

	/// <summary>
	/// Keeps enabled and its materials. Reading material or materials gives this renderer its own copies
	/// of the shared materials, made once, as Unity does.
	/// </summary>
	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material[] m_SharedMaterials = new Material[0];
		private bool m_OwnsMaterials;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		/// <summary>Nothing is drawn, so the bounds are an empty box at the renderer's position.</summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set
			{
				m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
				m_OwnsMaterials = false;
			}
		}

		public Material material
		{
			get
			{
				if (m_SharedMaterials.Length == 0)
				{
					m_SharedMaterials = new Material[] { new Material((Shader)null) };
					m_OwnsMaterials = true;
				}
				return materials[0];
			}
			set
			{
				sharedMaterial = value;
				m_OwnsMaterials = true;
			}
		}

		public Material[] materials
		{
			get
			{
				if (!m_OwnsMaterials)
				{
					Material[] own = new Material[m_SharedMaterials.Length];
					for (int i = 0; i < own.Length; i++)
					{
						own[i] = m_SharedMaterials[i] != null ? new Material(m_SharedMaterials[i]) : null;
					}
					m_SharedMaterials = own;
					m_OwnsMaterials = true;
				}
				return (Material[])m_SharedMaterials.Clone();
			}
			set
			{
				sharedMaterials = value;
				m_OwnsMaterials = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		private Transform[] m_Bones = new Transform[0];

		public Transform[] bones { get { return m_Bones; } set { m_Bones = value ?? new Transform[0]; } }

		public bool updateWhenOffscreen { get; set; }
	}

	/// <summary>Keeps the positions set on it; the list grows to the highest index set.</summary>
	public class LineRenderer : Renderer
	{
		private readonly List<Vector3> positions = new List<Vector3>();

		public void SetPosition(int index, Vector3 position)
		{
			while (positions.Count <= index)
			{
				positions.Add(Vector3.zero);
			}
			positions[index] = position;
		}
	}

	public sealed class Light : Behaviour
	{
		private float m_Intensity = 1f;

		public LightType type { get; set; }

		public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }

		public Texture cookie { get; set; }

		public float cookieSize { get; set; }

		public float range { get; set; }
	}

	public sealed class LensFlare : Behaviour
	{
		private float m_Brightness = 1f;

		public float brightness { get { return m_Brightness; } set { m_Brightness = value; } }
	}

	public sealed class Projector : Behaviour
	{
		private float m_NearClipPlane = 0.1f;
		private float m_FarClipPlane = 100f;
		private float m_OrthographicSize = 10f;

		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }

		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }

		public bool orthographic { get; set; }

		/// <summary>The legacy spelling of orthographicSize.</summary>
		public float orthoGraphicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

		public int ignoreLayers { get; set; }

		public Material material { get; set; }
	}

	/// <summary>Nothing is drawn: blits do nothing.</summary>
	public sealed class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}
	}

	public sealed class RenderSettings : Object
	{
		private static Color s_FogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		private static FogMode s_FogMode = FogMode.ExponentialSquared;
		private static float s_FogDensity = 0.01f;
		private static float s_FogEndDistance = 300f;

		public static bool fog { get; set; }

		public static Color fogColor { get { return s_FogColor; } set { s_FogColor = value; } }

		public static FogMode fogMode { get { return s_FogMode; } set { s_FogMode = value; } }

		public static float fogDensity { get { return s_FogDensity; } set { s_FogDensity = value; } }

		public static float fogEndDistance { get { return s_FogEndDistance; } set { s_FogEndDistance = value; } }
	}

	public sealed class Sprite : Object
	{
	}

	public sealed class Font : Object
	{
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; }
	}

	public class LODGroup : Component
	{
	}
}
