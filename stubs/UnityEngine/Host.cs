// Stand-in for the Unity player loop: the host API (scene loading, frames, input) and the scheduler behind it, written for this project; no engine code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static string PlayerPrefsPath;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static bool QuitRequested
		{
			get { return Engine.quitRequested; }
		}

		public static IList<string> GuiDrawn
		{
			get { return Engine.guiDrawn.AsReadOnly(); }
		}

		// Clears everything (prefabs included) and loads scene 0 through the builder.
		public static void Start(Action<int> buildScene)
		{
			foreach (GameObject g in Engine.objects) Engine.MarkDestroyed(g);
			Engine.objects.Clear();
			Engine.components.Clear();
			Engine.coroutines.Clear();
			Engine.invokes.Clear();
			Engine.destroys.Clear();
			Engine.time = 0;
			Engine.frame = 0;
			Engine.pendingLevel = -1;
			Engine.quitRequested = false;
			Engine.quitSent = false;
			Engine.guiDrawn = new List<string>();
			Engine.guiPress = null;
			Input.Clear();
			AudioListener.volume = 1f;
			Application.targetFrameRate = -1;
			PlayerPrefs.Load();
			Engine.builder = buildScene;
			Engine.LoadScene(0);
		}

		// An asset object that never runs; everything parented under it is one too.
		public static GameObject Prefab(string name)
		{
			GameObject g = new GameObject(name);
			g.prefabRoot = true;
			return g;
		}

		public static void Step()
		{
			Engine.Step();
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds * 60.0);
			for (int i = 0; i < n && !Engine.quitRequested; i++) Engine.Step();
		}

		public static void Press(Vector2 screenPos)
		{
			Input.mousePos = screenPos;
			Input.down = true;
			Input.held = true;
		}

		public static void Release(Vector2 screenPos)
		{
			Input.mousePos = screenPos;
			Input.up = true;
			Input.held = false;
		}

		public static void Tap(Vector2 screenPos)
		{
			Press(screenPos);
			Step();
			Release(screenPos);
			Step();
		}

		public static void Key(KeyCode k)
		{
			Input.keys.Add(k);
		}

		public static bool PressGuiButton(string label)
		{
			Engine.guiPress = label;
			Engine.guiPressed = false;
			Step();
			Engine.guiPress = null;
			return Engine.guiPressed;
		}

		public static IEnumerable<T> All<T>() where T : Object
		{
			List<T> list = new List<T>();
			if (typeof(T).IsAssignableFrom(typeof(GameObject)))
			{
				foreach (GameObject g in Engine.objects)
				{
					if (!g.destroyed && !g.IsPrefab) list.Add((T)(Object)g);
				}
			}
			foreach (Component c in Engine.components)
			{
				T t = c as T;
				if (t != null && !c.destroyed && !c.go.IsPrefab) list.Add(t);
			}
			return list;
		}

		public static AudioClip Clip(string name, float length)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.length = length;
			return c;
		}
	}

	internal static class Engine
	{
		internal const float dt = 1f / 60f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static bool loading, quitRequested, quitSent;
		internal static int frame;
		internal static double time;
		internal static int pendingLevel = -1;
		internal static AsyncOperation pendingOp;
		internal static Action<int> builder;
		internal static List<string> guiDrawn = new List<string>(), guiCurrent;
		internal static string guiPress;
		internal static bool guiPressed;
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		const double Eps = 1e-5;
		internal const FieldAttributes NotSerialized = (FieldAttributes)0x80;

		internal class InvokeEntry
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double due;
			internal int frame;
		}

		// ---- messages ----

		// The most derived method of that name and parameter count, private and base-class ones included.
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			(Type, string, int) key = (type, name, args);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length == args)
					{
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		// Calls a message if the behaviour has it; an exception is logged and the frame goes on, as in Unity.
		internal static void Send(MonoBehaviour b, string message, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), message, args.Length);
			if (m == null) return;
			try
			{
				IEnumerator e = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null) as IEnumerator;
				if (e != null) StartCoroutine(b, e, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static void Activate(MonoBehaviour b)
		{
			if (!b.m_DidAwake)
			{
				b.m_DidAwake = true;
				Send(b, "Awake");
				if (b.destroyed || !b.go.activeInHierarchy) return;
			}
			if (b.m_enabled && !b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = true;
				Send(b, "OnEnable");
			}
		}

		internal static void Deactivate(MonoBehaviour b)
		{
			if (!b.m_OnEnableCalled) return;
			b.m_OnEnableCalled = false;
			Send(b, "OnDisable");
		}

		static void Phase(string message)
		{
			int n = components.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = components[i] as MonoBehaviour;
				if (b != null && b.m_DidStart && b.m_OnEnableCalled && !b.destroyed) Send(b, message);
			}
		}

		// ---- frame ----

		internal static void Step()
		{
			frame++;
			// Each frame advances time by exactly 1/60 s, whatever Application.targetFrameRate is
			// set to, while Unity's time follows the real frame duration.
			time += 1.0 / 60.0;
			// Pending Starts until none are left, so objects made in a Start start this frame too.
			bool any = true;
			while (any)
			{
				any = false;
				int n = components.Count;
				for (int i = 0; i < n; i++)
				{
					MonoBehaviour b = components[i] as MonoBehaviour;
					if (b == null || b.m_DidStart || !b.m_OnEnableCalled || b.destroyed) continue;
					b.m_DidStart = true;
					any = true;
					Send(b, "Start");
				}
			}
			// This frame has no FixedUpdate phase, while Unity runs FixedUpdate on its fixed
			// timestep before Update.
			Phase("Update");
			RunCoroutines();
			RunInvokes();
			int count = components.Count;
			for (int i = 0; i < count; i++)
			{
				Component c = components[i];
				if (c.destroyed || !c.go.activeInHierarchy || c.go.IsPrefab) continue;
				Animation a = c as Animation;
				if (a != null) a.Tick(dt);
				ParticleEmitter p = c as ParticleEmitter;
				if (p != null) p.Tick(dt);
			}
			Phase("LateUpdate");
			guiCurrent = new List<string>();
			GUI.enabled = true;
			// OnGUI is sent once per frame here, after LateUpdate, while Unity calls it several
			// times a frame, once per GUI event such as layout and repaint.
			Phase("OnGUI");
			guiDrawn = guiCurrent;
			guiCurrent = null;
			RunDestroys();
			if (quitRequested && !quitSent)
			{
				quitSent = true;
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.m_DidAwake && !b.destroyed && !b.go.IsPrefab) Send(b, "OnApplicationQuit");
				}
			}
			if (pendingLevel >= 0) LoadScene(pendingLevel);
			Input.EndFrame();
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		// Destroys the scene (prefabs stay), then builds scene n with messages held until the builder returns.
		internal static void LoadScene(int n)
		{
			pendingLevel = -1;
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.destroyed && g.transform.p == null && !g.IsPrefab) DestroyGameObject(g);
			}
			// Every object outside the prefabs is marked destroyed, so none survives a scene load
			// here, while in Unity objects passed to DontDestroyOnLoad survive.
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.destroyed && !g.IsPrefab) MarkDestroyed(g);
			}
			destroys.RemoveAll(d => d.Key.destroyed);
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			Application.loadedLevel = n;
			loading = true;
			try
			{
				builder(n);
			}
			finally
			{
				loading = false;
			}
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.m_DidAwake && !b.destroyed && b.go.activeInHierarchy && !b.go.IsPrefab) Activate(b);
			}
			if (pendingOp != null) pendingOp.isDone = true;
			pendingOp = null;
		}

		// ---- coroutines and invokes ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			if (routine == null) { c.done = true; return c; }
			if (!owner.go.activeInHierarchy || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		// Runs one step: null waits a frame, WaitForSeconds its time, a Coroutine (or IEnumerator) until it ends.
		static void Resume(Coroutine c)
		{
			if (c.done) return;
			if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; return; }
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.done) return;
			if (!more)
			{
				c.done = true;
				foreach (Coroutine w in c.waiters.ToArray())
				{
					if (w.waitFor == c)
					{
						w.waitFor = null;
						Resume(w);
					}
				}
				return;
			}
			object y = c.routine.Current;
			c.waitFrame = frame;
			c.waitUntil = double.MinValue;
			IEnumerator nested = y as IEnumerator;
			if (nested != null) y = StartCoroutine(c.owner, nested, null);
			WaitForSeconds w2 = y as WaitForSeconds;
			Coroutine sub = y as Coroutine;
			if (w2 != null) c.waitUntil = time + w2.seconds;
			else if (sub != null && !sub.done)
			{
				c.waitFor = sub;
				sub.waiters.Add(c);
			}
		}

		static void RunCoroutines()
		{
			int n = coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine c = coroutines[i];
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				if (c.waitFor != null || c.waitFrame >= frame || time < c.waitUntil - Eps) continue;
				Resume(c);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines)
			{
				if (c.owner == (object)owner && (match == null || match(c))) c.done = true;
			}
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.frame >= frame || time < e.due - Eps) continue;
				invokes.Remove(e);
				if (e.owner.destroyed) continue;
				MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				try
				{
					m.Invoke(e.owner, BindingFlags.DoNotWrapExceptions, null, null, null);
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
			}
		}

		// ---- destruction ----

		// Visits g and then its children as they are at the time of the visit.
		internal static void Walk(GameObject g, Action<GameObject> visit)
		{
			visit(g);
			foreach (Transform child in g.transform.kids.ToArray())
			{
				if (child.p == g.transform) Walk(child.go, visit);
			}
		}

		static void RunDestroys()
		{
			while (true)
			{
				List<Object> due = new List<Object>();
				destroys.RemoveAll(d =>
				{
					if (d.Value > time + Eps) return false;
					due.Add(d.Key);
					return true;
				});
				if (due.Count == 0) return;
				foreach (Object o in due) DestroyNow(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g != null) { DestroyGameObject(g); return; }
			Component c = o as Component;
			if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				Deactivate(b);
				if (b.m_DidAwake && !b.destroyed) Send(b, "OnDestroy");
			}
			o.destroyed = true;
			if (c != null) c.go.components.Remove(c);
		}

		// OnDisable on the whole hierarchy, then OnDestroy, while everything is still alive; then all of it goes.
		internal static void DestroyGameObject(GameObject g)
		{
			if (g.destroyed) return;
			Walk(g, x =>
			{
				foreach (Component c in x.components.ToArray())
				{
					if (c is MonoBehaviour && !c.destroyed) Deactivate((MonoBehaviour)c);
				}
			});
			Walk(g, x =>
			{
				foreach (Component c in x.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.m_DidAwake && !b.destroyed) Send(b, "OnDestroy");
				}
			});
			Transform p = g.transform.p;
			if (p != null) p.kids.Remove(g.transform);
			g.transform.p = null;
			MarkDestroyed(g);
		}

		internal static void MarkDestroyed(GameObject g)
		{
			Walk(g, x =>
			{
				x.destroyed = true;
				foreach (Component c in x.components) c.destroyed = true;
			});
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject g = original as GameObject;
			Component comp = original as Component;
			if (g == null && comp == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			if (g == null) g = comp.go;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = Copy(g, null, map, pairs);
			root.name = g.name + "(Clone)";
			root.transform.lp = position ?? g.transform.position;
			root.transform.lr = position.HasValue ? rotation : g.transform.rotation;
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				if (p.Key is MonoBehaviour)
				{
					CopyFields(p.Key, p.Value, p.Key.GetType(), typeof(MonoBehaviour), map, 0);
					((Behaviour)p.Value).m_enabled = ((Behaviour)p.Key).m_enabled;
				}
				else p.Value.CopyFrom(p.Key, map);
			}
			if (!loading && !root.IsPrefab)
			{
				Walk(root, x =>
				{
					if (!x.activeInHierarchy) return;
					foreach (Component c in x.components.ToArray())
					{
						MonoBehaviour b = c as MonoBehaviour;
						if (b != null && !b.destroyed) Activate(b);
					}
				});
			}
			return comp != null ? (Object)map[comp] : root;
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name);
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.activeSelfField = src.activeSelfField;
			map[src] = dst;
			map[src.transform] = dst.transform;
			Transform t = dst.transform;
			t.lp = src.transform.lp;
			t.lr = src.transform.lr;
			t.ls = src.transform.ls;
			if (parent != null)
			{
				t.p = parent;
				parent.kids.Add(t);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = dst;
				dst.components.Add(n);
				components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.transform.kids) Copy(child.go, t, map, pairs);
			return dst;
		}

		internal static object Remap(object v, Dictionary<object, object> map)
		{
			object r;
			return v is Object && map.TryGetValue(v, out r) ? r : v;
		}

		// Unity's serialized fields: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.
		static void CopyFields(object src, object dst, Type type, Type stop, Dictionary<object, object> map, int depth)
		{
			for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if (!Serializable(f.FieldType, 0)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
				}
			}
		}

		static bool Serializable(Type t, int nesting)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsPointer) return false;
			if (t.IsArray) return nesting == 0 && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return nesting == 0 && Serializable(t.GetGenericArguments()[0], 1);
			// Engine classes such as GUIStyle fail this test, so a MonoBehaviour field of such a
			// type keeps the clone's own initial value on Instantiate, while Unity's serializer
			// copies GUIStyle and similar engine classes.
			if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
			return (t.Attributes & (TypeAttributes)0x2000) != 0 && t.Assembly != typeof(object).Assembly && !t.IsGenericTypeDefinition;
		}

		static object CopyValue(object v, Type t, Dictionary<object, object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t)) return Remap(v, map);
			if (t == typeof(string)) return v ?? "";
			if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Assembly == typeof(Object).Assembly)) return v;
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				Array a = v as Array;
				Array n = Array.CreateInstance(e, a == null ? 0 : a.Length);
				for (int i = 0; i < n.Length; i++) n.SetValue(CopyValue(a.GetValue(i), e, map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = t.GetGenericArguments()[0];
				IList n = (IList)Activator.CreateInstance(t);
				if (v != null)
				{
					foreach (object x in (IList)v) n.Add(CopyValue(x, e, map, depth + 1));
				}
				return n;
			}
			// A [Serializable] class or struct: a new instance, never null, as Unity's serializer makes it.
			if (depth > 7) return t.IsValueType ? Activator.CreateInstance(t) : null;
			object dst = Activator.CreateInstance(t, true);
			CopyFields(v ?? Activator.CreateInstance(t, true), dst, t, null, map, depth + 1);
			return dst;
		}
	}
}
