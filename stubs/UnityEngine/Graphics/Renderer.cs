// Stand-in for Unity's UnityEngine.Renderer family, Mesh, Material and Shader: nothing is drawn; renderers
// keep their material, sprite and colour, and their bounds follow the sprite or mesh and the transform.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; }
		public Material sharedMaterial { get; set; }
		/// <summary>
		/// Unity's material getter gives this renderer its own copy of the shared material; this
		/// stub returns the shared one, so changes reach every renderer using it.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }

		protected virtual Bounds LocalBounds { get { return new Bounds(); } }

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, transform.lossyScale));
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		protected override Bounds LocalBounds { get { return sprite != null ? sprite.bounds : new Bounds(); } }
	}

	public class MeshRenderer : Renderer
	{
		protected override Bounds LocalBounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null && f.mesh != null ? f.mesh.bounds : new Bounds();
			}
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];

		public Vector2[] uv { get; set; }
		public Vector4[] tangents { get; set; }
		public Color[] colors { get; set; }
		public int[] triangles { get; set; }
		public Bounds bounds { get; private set; }

		public Vector3[] vertices
		{
			// Unity returns a copy of the vertices; this stub returns the stored array, so editing
			// it changes the mesh and leaves bounds stale.
			get { return m_Vertices; }
			set
			{
				m_Vertices = value;
				Bounds b = new Bounds(value.Length > 0 ? value[0] : Vector3.zero, Vector3.zero);
				foreach (Vector3 v in value)
					b.Encapsulate(v);
				bounds = b;
			}
		}

		public void RecalculateNormals()
		{
		}
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }

		public void SetFloat(string name, float value) { m_Properties[name] = value; }
		public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Unity returns null for an unknown shader name; this stub creates and caches a shader for
		/// any name.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s))
				s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}
}
