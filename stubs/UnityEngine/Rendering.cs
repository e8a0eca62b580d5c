// Stand-in for Unity's Renderer, Mesh, Material, Texture, Shader and TextMesh: they keep what is set, nothing is drawn; written for this project; no engine code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		internal Material[] mats = new Material[0];

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set
			{
				if (mats.Length == 0) mats = new Material[1];
				mats[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = (Material[])value.Clone(); }
		}

		// Reading gives this renderer's own copy, made the first time a material not yet its own is read.
		public Material material
		{
			get
			{
				if (mats.Length == 0) sharedMaterial = new Material((Shader)null) { name = "Default-Material" };
				return Own(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < mats.Length; i++) Own(i);
				return (Material[])mats.Clone();
			}
			set { mats = (Material[])value.Clone(); }
		}

		Material Own(int i)
		{
			Material m = mats[i];
			if (m != null && m.owner != (object)this)
			{
				m = new Material(m);
				m.name = mats[i].name + " (Instance)";
				m.owner = this;
				mats[i] = m;
			}
			return m;
		}

		// The object's unit box, scaled; a TextMesh's box is as wide as its longest line.
		public Bounds bounds
		{
			// Unity measures the rendered mesh in world space, rotation included; this stub
			// ignores both and gives a unit box scaled by lossyScale, with a TextMesh stretched to
			// 0.1 × characterSize per character of its longest line.
			get
			{
				Vector3 s = transform.lossyScale;
				s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
				TextMesh tm = GetComponent<TextMesh>();
				if (tm != null)
				{
					int longest = 1;
					foreach (string line in (tm.text ?? "").Split('\n')) longest = Math.Max(longest, line.Length);
					s.x *= longest * 0.1f * tm.characterSize;
				}
				return new Bounds(transform.position, s);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh();
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 lo = vertices[0], hi = vertices[0];
			foreach (Vector3 v in vertices)
			{
				lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
				hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
			}
			bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		/// <summary>
		/// Empty in this stub, so normals keep whatever was set; Unity computes them from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals()
		{
		}

		public void MarkDynamic()
		{
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Unity returns null for a shader it cannot find; this stub makes, caches and returns one
		/// for any name.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		internal Renderer owner;
		readonly Dictionary<string, object> props = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			props = new Dictionary<string, object>(source.props);
		}

		internal override Object CloneAsset()
		{
			return new Material(this);
		}

		T Get<T>(string name, T fallback)
		{
			object v;
			return props.TryGetValue(name, out v) && v is T ? (T)v : fallback;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public bool HasProperty(string name) { return props.ContainsKey(name); }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetFloat(string name, float value) { props[name] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "@offset", Vector2.zero); }
		public void SetTextureOffset(string name, Vector2 value) { props[name + "@offset"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "@scale", Vector2.one); }
		public void SetTextureScale(string name, Vector2 value) { props[name + "@scale"] = value; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1f;
		public int fontSize;
		public Color color = Color.white;
	}
}
