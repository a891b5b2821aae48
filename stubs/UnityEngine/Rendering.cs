// Stand-in for the engine's rendering (UnityEngine): renderers, materials, meshes, cameras and lights hold their values; drawing is a no-op.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1 }
	public enum RenderingPath { VertexLit = 0 }

	public class Shader : Object
	{
		/// <summary>
		/// This stub gives a new shader for any name, while Unity returns null when no shader of
		/// that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		internal Renderer owner;
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		/// <summary>
		/// The shader argument is dropped, while Unity keeps it as the material's shader.
		/// </summary>
		public Material(Shader shader) { }
		public Material(Material source)
		{
			name = source.name;
			textures = new Dictionary<string, Texture>(source.textures);
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out Texture t) ? t : null; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}

		// The renderer's own copies of its materials, made on first use, as the engine does.
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < sharedMaterials.Length; i++)
					if (sharedMaterials[i] != null && sharedMaterials[i].owner != this) sharedMaterials[i] = new Material(sharedMaterials[i]) { owner = this };
				return sharedMaterials;
			}
		}

		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Bounds b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		// Nothing is lit, so there are no normals to compute.
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		public Mesh mesh { get { return shared ?? (shared = new Mesh()); } }
	}

	public class Camera : Behaviour
	{
		public float farClipPlane;
		public CameraClearFlags clearFlags;
		public RenderingPath renderingPath;

		public static Camera main
		{
			get
			{
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		// The whole screen (the camera's rect is never changed).
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		/// <summary>
		/// This stub draws nothing and always reports success, while Unity renders the faces picked
		/// by faceMask into the texture.
		/// </summary>
		public bool RenderToCubemap(RenderTexture rt, int faceMask) { return true; }
	}

	public class Skybox : Behaviour { }

	public static class RenderSettings
	{
		public static Material skybox;
	}
}
