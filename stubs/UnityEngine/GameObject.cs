// Stand-in for Unity's GameObject: components, activation, hierarchy lookups, written for this project; no engine code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool prefabRoot;
		Transform t;

		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_name = name;
			Engine.objects.Add(this);
			t = new Transform();
			t.go = this;
			components.Add(t);
			Engine.components.Add(t);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type c in components) AddComponent(c);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return t; }
		}

		public bool activeSelf
		{
			get { return activeSelfField; }
		}

		public bool activeInHierarchy
		{
			get { return activeSelfField && (t.p == null || t.p.gameObject.activeInHierarchy); }
		}

		// True for assets made by Host.Prefab and everything under them: they never run.
		internal bool IsPrefab
		{
			get
			{
				Transform r = t;
				while (r.p != null) r = r.p;
				return r.go.prefabRoot;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			bool now = activeInHierarchy;
			if (was == now || Engine.loading || destroyed || IsPrefab) return;
			Engine.Walk(this, g =>
			{
				if (now && !g.activeInHierarchy) return;
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null || b.destroyed) continue;
					if (now) Engine.Activate(b);
					else
					{
						Engine.Deactivate(b);
						Engine.StopCoroutines(b, null);
					}
				}
			});
		}

		public Component AddComponent(Type type)
		{
			if (type.IsAbstract)
			{
				// Asking for Renderer or Collider adds a MeshRenderer or BoxCollider in this stub,
				// while Unity refuses to add an abstract component type.
				if (type == typeof(Renderer)) type = typeof(MeshRenderer);
				else if (type == typeof(Collider)) type = typeof(BoxCollider);
				else
				{
					Debug.LogError("Cannot add abstract component " + type.Name);
					return null;
				}
			}
			// RequireComponent adds what is missing first, as Unity does.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type req in new Type[] { r.m_Type0, r.m_Type1 })
				{
					if (req != null && GetComponent(req) == null) AddComponent(req);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Engine.components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !Engine.loading && activeInHierarchy && !IsPrefab) Engine.Activate(b);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		public T[] GetComponents<T>()
		{
			return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			Engine.Walk(this, g =>
			{
				if (!includeInactive && !g.activeInHierarchy) return;
				list.AddRange(g.GetComponents(type));
			});
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		}

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type);
			return all.Length > 0 ? all[0] : null;
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}
	}
}
