// Stand-in for the Unity player loop: frames, lifecycle calls, coroutines, invokes, messages, triggers, cloning and scene loading, stepped by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float due; public float rate; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> built = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly HashSet<string> loadable = new HashSet<string>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();
		static HashSet<(Component, Component)> overlaps = new HashSet<(Component, Component)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static bool building;
		internal static int frame;
		static string pendingScene;
		static int pendingFrame;

		/// <summary>The scenes the host can build, by name.</summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static string FirstScene;
		public static string CurrentScene { get; private set; }
		public static bool QuitRequested { get; internal set; }
		public static Action<string> Output = Console.WriteLine;
		public static System.Random Random = new System.Random();

		/// <summary>Clears every object and all state, for a new run.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToArray()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			objects.Clear(); built.Clear(); destroyQueue.Clear(); invokes.Clear(); coroutines.Clear();
			loadable.Clear(); keysDown.Clear(); keysNext.Clear(); overlaps.Clear();
			building = false; frame = 0; pendingScene = null; CurrentScene = null; QuitRequested = false;
			Time.time = 0; Time.deltaTime = 0; Input.mousePosition = Vector3.zero;
			PlayerPrefs.Load();
		}

		/// <summary>Builds the first scene.</summary>
		public static void Start(string firstScene)
		{
			FirstScene = firstScene;
			Build(firstScene);
		}

		/// <summary>Marks an object as a prefab: it belongs to no scene, and only its clones live.</summary>
		public static T Prefab<T>(T obj) where T : Object
		{
			var go = obj as GameObject ?? (obj as Component).gameObject;
			go.prefab = true;
			built.Remove(go);
			return obj;
		}

		public static void PressKey(KeyCode key) { keysNext.Add(key); }

		public static void Load(string scene) { pendingScene = scene; pendingFrame = frame + 1; }

		public static void Wait(float seconds, float step = 1f / 30f)
		{
			float end = Time.time + seconds - step / 2;
			do Step(step); while (Time.time < end && !QuitRequested);
		}

		public static void Step(float dt = 1f / 30f)
		{
			frame++;
			Time.deltaTime = dt;
			Time.time += dt;
			keysDown = keysNext;
			keysNext = new HashSet<KeyCode>();
			// Triggers are checked once each Step and FixedUpdate is never called, whereas Unity
			// runs its physics, trigger messages and FixedUpdate on a fixed timestep, zero or more
			// times a frame.
			Triggers();
			var live = SceneObjects();
			foreach (var mb in Behaviours(live).Where(b => !b.started).ToList())
			{
				if (!mb.isActiveAndEnabled || !mb.awoken || mb.started) continue;
				mb.started = true;
				var r = Call(mb, "Start") as IEnumerator;
				if (r != null) StartCoroutine(mb, r, null);
			}
			foreach (var mb in Behaviours(live).ToList())
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "Update");
			foreach (var inv in invokes.ToArray())
			{
				if (inv.due > Time.time + 1e-4f) continue;
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (!inv.owner.gameObject.Live) continue;
				if (inv.rate > 0) inv.due += inv.rate; else invokes.Remove(inv);
				Call(inv.owner, inv.method);
			}
			foreach (var c in coroutines.ToArray())
				if (!c.done && Ready(c)) Advance(c);
			coroutines.RemoveAll(c => c.done);
			foreach (var mb in Behaviours(live).ToList())
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "LateUpdate");
			foreach (var d in destroyQueue.ToArray())
				if (d.Value <= Time.time + 1e-4f) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			if (pendingScene != null && frame >= pendingFrame)
			{
				var name = pendingScene;
				pendingScene = null;
				if (!Scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded."); return; }
				foreach (var go in objects.Where(o => o.transform.parent == null && !o.kept).ToArray()) DestroyNow(go);
				Build(name);
			}
		}

		static IEnumerable<MonoBehaviour> Behaviours(GameObject[] live)
		{
			foreach (var go in live)
				if (go.Live)
					foreach (var c in go.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed) yield return mb;
		}

		static void Build(string name)
		{
			var builder = Scenes[name];
			CurrentScene = name;
			overlaps.Clear();
			building = true;
			built.Clear();
			try { builder(); }
			finally { building = false; }
			foreach (var go in built.ToArray())
				if (go.Live)
					foreach (var c in go.components.ToArray())
						if (!c.awoken && go.Live) Wake(c);
			built.Clear();
		}

		internal static GameObject[] SceneObjects() { return objects.Where(o => !o.destroyed && o.InScene).ToArray(); }

		/// <summary>The active objects of the scene, in creation order.</summary>
		public static GameObject[] Objects() { return SceneObjects().Where(o => o.activeInHierarchy).ToArray(); }

		internal static void Wake(Component c)
		{
			c.awoken = true;
			if (!(c is MonoBehaviour mb)) return;
			Call(mb, "Awake");
			if (mb.enabled && !mb.destroyed && mb.gameObject.Live) Call(mb, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (building || go.destroyed) return;
			bool now = go.Live;
			if (was == now) return;
			if (now) Activate(go); else Deactivate(go, true);
		}

		static void Activate(GameObject go)
		{
			if (!go.active) return;
			foreach (var c in go.components.ToArray())
			{
				if (c.destroyed || !go.Live) continue;
				if (!c.awoken) Wake(c);
				else if (c is MonoBehaviour mb && mb.enabled) Call(mb, "OnEnable");
			}
			foreach (var t in go.transform.children.ToArray()) Activate(t.gameObject);
		}

		static void Deactivate(GameObject go, bool top)
		{
			if (!top && !go.active) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken)
				{
					if (mb.enabled) Call(mb, "OnDisable");
					StopCoroutines(r => r.owner == mb);
				}
			foreach (var t in go.transform.children.ToArray()) Deactivate(t.gameObject, false);
		}

		internal static void ToRect(GameObject go)
		{
			var old = go.trans;
			var rt = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale, parentT = old.parentT, children = old.children };
			rt.gameObject = go;
			rt.awoken = old.awoken;
			if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			foreach (var c in rt.children) c.parentT = rt;
			go.components[go.components.IndexOf(old)] = rt;
			go.trans = rt;
		}

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			if (o is GameObject go)
			{
				bool live = go.Live;
				foreach (var t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
				foreach (var c in go.components.ToArray()) DestroyComponent(c, live);
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (o is Transform t) DestroyNow(t.gameObject);
			else if (o is Component c) { DestroyComponent(c, c.gameObject.Live); c.gameObject.components.Remove(c); }
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c, bool live)
		{
			if (c is MonoBehaviour mb)
			{
				if (live && mb.awoken && mb.enabled) Call(mb, "OnDisable");
				if (mb.awoken) Call(mb, "OnDestroy");
				StopCoroutines(r => r.owner == mb);
				invokes.RemoveAll(i => i.owner == mb);
			}
			c.destroyed = true;
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.ToArray()) if (which(c)) c.done = true;
		}

		static bool Ready(Coroutine c)
		{
			if (c.waitFor is WaitForSeconds) return Time.time + 1e-4f >= c.resumeAt;
			if (c.waitFor is Coroutine inner) return inner.done;
			// A yielded WWW or AsyncOperation resumes on the next Step as if it had finished,
			// where Unity waits until the download or operation is done.
			if (c.waitFor is WWW || c.waitFor is AsyncOperation) return true;
			return frame > c.frame;
		}

		static void Advance(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext()) { c.done = true; return; }
			}
			catch (Exception e) { LogException(e); c.done = true; return; }
			var y = c.routine.Current;
			c.frame = frame;
			c.waitFor = y;
			if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
			else if (y is IEnumerator nested) c.waitFor = StartCoroutine(c.owner, nested, null);
		}

		// ---- reflection calls and messages

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			if (methods.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod).ToList();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == (argc == 1 ? 1 : 0)) ?? ms.FirstOrDefault();
			}
			return methods[key] = found;
		}

		internal static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (value is int || value is float || value is double || value is long)
			{
				if (type == typeof(float) && !(value is double)) return System.Convert.ToSingle(value);
				if (type == typeof(double)) return System.Convert.ToDouble(value);
				if (type == typeof(long) && value is int) return System.Convert.ToInt64(value);
			}
			throw new ArgumentException("Object of type '" + value.GetType() + "' cannot be converted to type '" + type + "'.");
		}

		/// <summary>Calls a method with no parameters by name, logging what it throws; returns its result.</summary>
		internal static object Call(Component c, string name)
		{
			var m = FindMethod(c.GetType(), name, 0);
			if (m == null || m.GetParameters().Length != 0) return null;
			try { return m.Invoke(c, null); }
			catch (Exception e) { LogException(e); return null; }
		}

		/// <summary>Calls the method of that name on every script of the object; true when one has it.</summary>
		internal static bool Send(GameObject go, string name, object value, bool withValue)
		{
			bool received = false;
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				var m = FindMethod(c.GetType(), name, withValue && value != null ? 1 : -1);
				if (m == null) continue;
				received = true;
				try
				{
					var ps = m.GetParameters();
					m.Invoke(c, ps.Length == 0 ? null : new[] { Convert(value, ps[0].ParameterType) });
				}
				catch (Exception e) { LogException(e); }
			}
			return received;
		}

		internal static void Message(GameObject go, string name, object value) { Send(go, name, value, true); }

		public static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			// Only the first line of the stack trace is kept, where Unity's console logs an
			// exception's whole trace.
			var at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			Output(e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : ""));
		}

		// ---- triggers

		static void Triggers()
		{
			var now = new HashSet<(Component, Component)>();
			var live = SceneObjects().Where(g => g.Live).ToArray();
			// Colliders are boxes aligned to the axes at their unscaled size, and a pair needs no
			// Rigidbody; in Unity a box collider turns and scales with its transform, and trigger
			// messages come only when one of the pair has a Rigidbody.
			Overlap(live.SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList<Component>(), now,
				(a, b) => Box(a.transform.position, ((Collider)a).size, b.transform.position, ((Collider)b).size, true),
				c => ((Collider)c).isTrigger);
			Overlap(live.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList<Component>(), now,
				(a, b) => Box(a.transform.position, ((Collider2D)a).size, b.transform.position, ((Collider2D)b).size, false),
				c => ((Collider2D)c).isTrigger);
			foreach (var p in now)
				if (!overlaps.Contains(p)) Touch(p, "Enter");
			foreach (var p in overlaps)
				if (!now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed && p.Item1.gameObject.Live && p.Item2.gameObject.Live) Touch(p, "Exit");
			overlaps = now;
		}

		static void Overlap(List<Component> cs, HashSet<(Component, Component)> now, Func<Component, Component, bool> hit, Func<Component, bool> trigger)
		{
			for (int i = 0; i < cs.Count; i++)
				for (int j = i + 1; j < cs.Count; j++)
					if (cs[i].gameObject != cs[j].gameObject && (trigger(cs[i]) || trigger(cs[j])) && hit(cs[i], cs[j]))
						now.Add((cs[i], cs[j]));
		}

		static bool Box(Vector3 a, Vector3 sa, Vector3 b, Vector3 sb, bool withZ)
		{
			return Math.Abs(a.x - b.x) * 2 < sa.x + sb.x && Math.Abs(a.y - b.y) * 2 < sa.y + sb.y && (!withZ || Math.Abs(a.z - b.z) * 2 < sa.z + sb.z);
		}

		static void Touch((Component, Component) p, string what)
		{
			var name = "OnTrigger" + what + (p.Item1 is Collider2D ? "2D" : "");
			Message(p.Item1.gameObject, name, p.Item2);
			if (!p.Item2.destroyed) Message(p.Item2.gameObject, name, p.Item1);
		}

		// ---- Instantiate

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var source = original as GameObject ?? (original as Component)?.gameObject;
			// An original that is neither a GameObject nor a Component, such as a Material, comes
			// back as itself, where Unity's Instantiate returns a copy.
			if (source == null) return original;
			var map = new Dictionary<Object, Object>();
			var root = CloneTree(source, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			root.name = source.name + "(Clone)";
			if (parent != null)
			{
				root.transform.parentT = parent;
				parent.children.Add(root.transform);
			}
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			if (!building && root.Live) Activate(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name) { tag = s.tag, active = s.active };
			if (s.transform is RectTransform) ToRect(g);
			map[s] = g;
			map[s.transform] = g.transform;
			foreach (var c in s.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = g;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (var t in s.transform.children)
			{
				var child = CloneTree(t.gameObject, map);
				child.transform.parentT = g.transform;
				g.transform.children.Add(child.transform);
			}
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			var engine = typeof(Object).Assembly;
			for (var t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.Name == "parentT" || f.Name == "children") continue;
					bool own = t.Assembly == engine;
					if (!own && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !own && !Serialized(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, !own));
				}
		}

		/// <summary>As after Unity's deserialization, a script's serialized strings, arrays, lists and serializable classes are never null.</summary>
		internal static void Defaults(Component c)
		{
			var engine = typeof(Object).Assembly;
			for (var t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serialized(f.FieldType) || f.GetValue(c) != null) continue;
					var ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsValueType) f.SetValue(c, Activator.CreateInstance(ft, true));
				}
		}

		static bool Serialized(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			return t.IsValueType ? t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false) : t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.IsGenericType);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool deep)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, deep), i);
				return copy;
			}
			var type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var e in (IList)v) list.Add(CopyValue(e, map, deep));
				return list;
			}
			if (!deep || !type.IsDefined(typeof(SerializableAttribute), false)) return v;
			var obj = Activator.CreateInstance(type, true);
			foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				f.SetValue(obj, CopyValue(f.GetValue(v), map, deep));
			return obj;
		}
	}
}
