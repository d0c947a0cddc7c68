// Stand-in for Unity's engine: the frame loop (messages, coroutines, invokes, destroys, level loads) and the host's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable SYSLIB0050 // the Serializable/NotSerialized flags say what Unity would copy

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		internal object wait;
		internal int waitFrame;
		internal double waitUntil;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation = true;
	}

	public static class Engine
	{
		class Level
		{
			public int index;
			public string name;
			public Action build;
		}

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float rate;
			public bool repeat;
			public bool cancelled;
		}

		class PendingDestroy
		{
			public Object obj;
			public double due;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static Dictionary<int, Level> levels = new Dictionary<int, Level>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Invocation> invokes = new List<Invocation>();
		static List<PendingDestroy> destroys = new List<PendingDestroy>();
		static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static Level pendingLevel;
		static AsyncOperation pendingOp;
		static double fixedTime;
		internal static bool building;

		public static bool quit;
		// exceptions thrown by game code called from the loop (each is also logged)
		public static List<Exception> exceptions = new List<Exception>();

		// ---- host API ----

		public static void RegisterLevel(int index, string name, Action build)
		{
			levels[index] = new Level { index = index, name = name, build = build };
		}

		public static void RegisterPrefab(string name, GameObject go)
		{
			go.isAsset = true;
			Unlist(go);
			prefabs[name] = go;
		}

		// makes the prefab with messages held back, so its Awake never runs
		public static void RegisterPrefab(string name, Func<GameObject> make)
		{
			bool was = building;
			building = true;
			GameObject go = make();
			building = was;
			RegisterPrefab(name, go);
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * 60);
			for (int i = 0; i < frames && !quit; i++)
				Step();
		}

		public static void Step()
		{
			// Every frame lasts exactly 1/60 s, so deltaTime is always that times timeScale and
			// unscaled time grows by 1/60; Unity measures each frame's real duration.
			float dt = 1f / 60f;
			Time.deltaTime = dt * Time.timeScale;
			Time.t += Time.deltaTime;
			Time.real += dt;
			Time.frameCount++;
			Input.NewFrame();
			RunStarts();
			float frameDelta = Time.deltaTime;
			while (fixedTime + Time.fixedDeltaTime <= Time.t + 1e-7)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Phase("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = frameDelta;
			Phase("Update");
			RunCoroutines();
			RunInvokes();
			Phase("LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per frame here; Unity calls it once per GUI event, so at least for a
			// layout and a repaint each frame.
			Phase("OnGUI");
			GUI.EndFrame();
			RunDestroys();
			RunLevelLoad();
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				MarkDestroyed(g);
			foreach (GameObject g in prefabs.Values)
				MarkDestroyed(g);
			objects.Clear();
			prefabs.Clear();
			levels.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			exceptions.Clear();
			pendingLevel = null;
			pendingOp = null;
			building = false;
			quit = false;
			fixedTime = 0;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			Resources.cache.Clear();
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.loadedLevel = 0;
			Application.loadedLevelName = "";
			Screen.Reset();
			SystemInfo.Reset();
			QualitySettings.antiAliasing = 0;
			RenderSettings.fog = true;
			GUI.Reset();
			Random.Reset(12345);
		}

		// ---- lifecycle ----

		internal static void Activate(MonoBehaviour mb)
		{
			if (building || mb.destroyed || mb.go == null || !mb.go.activeInHierarchy || mb.go.InAsset)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null, false);
			}
			if (mb._enabled && !mb.live && !mb.destroyed && mb.go.activeInHierarchy)
			{
				mb.live = true;
				Call(mb, "OnEnable", null, false);
			}
		}

		internal static void Deactivate(MonoBehaviour mb)
		{
			if (!mb.live)
				return;
			mb.live = false;
			Call(mb, "OnDisable", null, false);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelf_ == value)
				return;
			bool was = go.activeInHierarchy;
			go.activeSelf_ = value;
			if (was == go.activeInHierarchy)
				return;
			if (value)
				WakeTree(go);
			else
				SleepTree(go);
		}

		static void WakeTree(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour)
					Activate((MonoBehaviour)c);
			foreach (Transform t in go.transform.children.ToArray())
				WakeTree(t.go);
		}

		static void SleepTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null)
					continue;
				Deactivate(mb);
				StopCoroutines(mb, null);
			}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.go.activeSelf_)
					SleepTree(t.go);
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				foreach (Component c in g.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.live)
						l.Add(mb);
				}
			return l;
		}

		static void RunStarts()
		{
			// Start calls cascade over at most ten passes a frame, which Unity does not cap: a
			// behaviour first made live during the tenth pass gets its Start only next frame, and
			// Phase skips it for this frame's FixedUpdate, Update, LateUpdate and OnGUI.
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in Live())
					if (mb.live && !mb.started && !mb.destroyed)
					{
						any = true;
						mb.started = true;
						Call(mb, "Start", null, false);
					}
				if (!any)
					break;
			}
		}

		static void Phase(string message)
		{
			foreach (MonoBehaviour mb in Live())
				if (mb.live && mb.started && !mb.destroyed)
					Call(mb, message, null, false);
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name, bool hasArg)
		{
			var key = (type, name, hasArg);
			MethodInfo m;
			if (methods.TryGetValue(key, out m))
				return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = c.GetParameters().Length;
					if (c.Name == name && n <= 1 && !c.IsGenericMethodDefinition && (m == null || (n == 1) == hasArg))
						m = c;
				}
			methods[key] = m;
			return m;
		}

		// calls a message method by name (an IEnumerator result runs as a coroutine); false when there is none
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, hasArg);
			if (m == null)
				return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { hasArg ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				IEnumerator e = m.Invoke(mb, args) as IEnumerator;
				if (e != null)
					StartCoroutine(mb, e, name);
			}
			catch (TargetInvocationException ex)
			{
				LogException(ex.InnerException ?? ex, mb.GetType().Name + "." + name);
			}
			catch (ArgumentException ex)
			{
				LogException(ex, mb.GetType().Name + "." + name);
			}
			return true;
		}

		internal static void LogException(Exception e, string where)
		{
			exceptions.Add(e);
			Console.WriteLine("Exception in " + where + ": " + e);
		}

		internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options, bool broadcast)
		{
			if (!SendTo(go, name, arg, hasArg, broadcast) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static bool SendTo(GameObject go, string name, object arg, bool hasArg, bool broadcast)
		{
			if (go.destroyed || !go.activeInHierarchy)
				return false;
			bool found = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					found |= Call((MonoBehaviour)c, name, arg, hasArg);
			if (broadcast)
				foreach (Transform t in go.transform.children.ToArray())
					found |= SendTo(t.go, name, arg, hasArg, true);
			return found;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static Coroutine StartCoroutineByName(MonoBehaviour owner, string name, object arg)
		{
			MethodInfo m = FindMethod(owner.GetType(), name, true);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
			IEnumerator e;
			try
			{
				e = m.Invoke(owner, args) as IEnumerator;
			}
			catch (TargetInvocationException ex)
			{
				LogException(ex.InnerException ?? ex, owner.GetType().Name + "." + name);
				return null;
			}
			return e == null ? null : StartCoroutine(owner, e, name);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == owner && (name == null || c.name == name))
					c.done = true;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e, "coroutine " + c.owner.GetType().Name + "." + c.name);
				more = false;
			}
			if (!more)
			{
				c.done = true;
				return;
			}
			c.wait = c.routine.Current;
			c.waitFrame = Time.frameCount;
			WaitForSeconds w = c.wait as WaitForSeconds;
			if (w != null)
				c.waitUntil = Time.t + w.seconds;
		}

		static bool Ready(Coroutine c)
		{
			if (c.wait is Coroutine)
				return ((Coroutine)c.wait).done;
			if (c.wait is AsyncOperation)
				return ((AsyncOperation)c.wait).isDone;
			if (Time.frameCount <= c.waitFrame)
				return false;
			if (c.wait is WaitForSeconds)
				return Time.t >= c.waitUntil - 1e-7;
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done)
					continue;
				if (c.owner.destroyed)
					c.done = true;
				else if (Ready(c))
					Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- invokes ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate, bool repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.t + time, rate = rate, repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (Invocation i in invokes)
				if (i.owner == owner && i.method == method)
					i.cancelled = true;
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.cancelled || i.owner.destroyed)
				{
					i.cancelled = true;
					continue;
				}
				if (Time.t < i.due - 1e-7 || !i.owner.go.activeInHierarchy)
					continue;
				if (i.repeat)
					i.due = i.rate > 0 ? i.due + i.rate : Time.t;
				else
					i.cancelled = true;
				Call(i.owner, i.method, null, false);
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			destroys.Add(new PendingDestroy { obj = obj, due = Time.t + t });
		}

		static void RunDestroys()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				List<PendingDestroy> due = destroys.FindAll(d => d.due <= Time.t + 1e-7);
				if (due.Count == 0)
					break;
				foreach (PendingDestroy d in due)
				{
					destroys.Remove(d);
					DestroyNow(d.obj);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject)
				DestroyObject((GameObject)obj);
			else if (obj is Component)
				DestroyComponent((Component)obj);
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			// Destroying a Transform is silently ignored here; Unity refuses it with an error
			// message.
			if (c is Transform || c.destroyed)
				return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb);
				if (mb.awoken)
					Call(mb, "OnDestroy", null, false);
			}
			c.destroyed = true;
			c.go.components.Remove(c);
		}

		static void DestroyObject(GameObject go)
		{
			if (go.destroyed)
				return;
			foreach (Component c in go.components.ToArray())
				DestroyComponent(c);
			foreach (Transform t in go.transform.children.ToArray())
				DestroyObject(t.go);
			go.destroyed = true;
			go.transform.destroyed = true;
			objects.Remove(go);
			Transform p = go.transform._parent;
			if (p != null)
				p.children.Remove(go.transform);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
			foreach (Transform t in go.transform.children)
				MarkDestroyed(t.go);
		}

		static void Unlist(GameObject go)
		{
			objects.Remove(go);
			foreach (Transform t in go.transform.children)
				Unlist(t.go);
		}

		// ---- levels ----

		static Level FindLevel(string name)
		{
			foreach (Level l in levels.Values)
				if (l.name == name)
					return l;
			return null;
		}

		internal static bool HasLevel(int index)
		{
			return levels.ContainsKey(index);
		}

		internal static bool HasLevel(string name)
		{
			return FindLevel(name) != null;
		}

		internal static AsyncOperation RequestLoad(int index, string name, bool async)
		{
			Level l = name != null ? FindLevel(name) : (levels.ContainsKey(index) ? levels[index] : null);
			AsyncOperation op = new AsyncOperation();
			if (l == null)
			{
				Debug.LogError("Level '" + (name ?? index.ToString()) + "' couldn't be loaded because it is not registered");
				return op;
			}
			pendingLevel = l;
			pendingOp = async ? op : null;
			return op;
		}

		static void RunLevelLoad()
		{
			if (pendingLevel == null)
				return;
			if (pendingOp != null && !pendingOp.allowSceneActivation)
			{
				pendingOp.progress = 0.9f;
				return;
			}
			Level l = pendingLevel;
			AsyncOperation op = pendingOp;
			pendingLevel = null;
			pendingOp = null;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform._parent == null && !g.keep)
					DestroyObject(g);
			Application.loadedLevel = l.index;
			Application.loadedLevelName = l.name;
			Time.levelStart = Time.t;
			building = true;
			try
			{
				l.build();
			}
			catch (Exception e)
			{
				LogException(e, "level builder " + l.name);
			}
			building = false;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform._parent == null)
					WakeTree(g);
			RunDestroys();
			if (op != null)
			{
				op.progress = 1;
				op.isDone = true;
			}
		}

		// ---- find ----

		internal static Object[] FindAll(Type type, bool includeInactive)
		{
			List<Object> l = new List<Object>();
			foreach (GameObject g in objects)
			{
				if (g.destroyed || (!includeInactive && !g.activeInHierarchy) || g.InAsset)
					continue;
				if (type.IsInstanceOfType(g))
					l.Add(g);
				foreach (Component c in g.components)
					if (type.IsInstanceOfType(c) && !c.destroyed)
						l.Add(c);
			}
			Object[] a = (Object[])Array.CreateInstance(type, l.Count);
			for (int i = 0; i < a.Length; i++)
				a[i] = l[i];
			return a;
		}

		// ---- instantiate ----

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component)
				src = ((Component)original).go;
			if (src == null)
			{
				Object o = original.ShallowClone();
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> made = new List<Component>();
			GameObject copy = CopyObject(src, null, map, made);
			foreach (Component c in made)
				RemapFields(c, c.GetType(), map, 0);
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			WakeTree(copy);
			return map[original];
		}

		static GameObject CopyObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> made)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelf_ = src.activeSelf_;
			map[src] = go;
			Transform t = go.transform;
			map[src.transform] = t;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null)
			{
				t._parent = parent;
				parent.children.Add(t);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform)
					continue;
				Component n = (Component)c.ShallowClone();
				n.go = go;
				MonoBehaviour mb = n as MonoBehaviour;
				if (mb != null)
					mb.awoken = mb.live = mb.started = false;
				go.components.Add(n);
				map[c] = n;
				made.Add(n);
			}
			foreach (Transform child in src.transform.children)
				CopyObject(child.go, t, map, made);
			return go;
		}

		// references into the copied hierarchy point at the copies; arrays and lists are copied too,
		// and serializable classes in serialized fields are copied member by member
		static void RemapFields(object target, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(target);
					if (v == null || f.FieldType.IsPrimitive || v is string)
						continue;
					bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && (f.Attributes & FieldAttributes.NotSerialized) == 0;
					// Any non-null reference into the copied hierarchy is switched to its copy
					// whether the field is serialized or not, and lists and one-dimensional arrays
					// are copied for every field; only the member-by-member copy of plain
					// serializable classes is limited to serialized fields. Unity's Instantiate
					// copies serialized fields only.
					object n = Remap(v, map, serialized, depth);
					if (!ReferenceEquals(n, v))
						f.SetValue(target, n);
				}
		}

		static object Remap(object v, Dictionary<Object, Object> map, bool serialized, int depth)
		{
			if (v == null)
				return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object r;
				return map.TryGetValue(o, out r) ? r : v;
			}
			if (depth > 5)
				return v;
			Type t = v.GetType();
			Array a = v as Array;
			if (a != null)
			{
				if (a.Rank != 1)
					return a.Clone();
				Array b = (Array)a.Clone();
				Type et = t.GetElementType();
				if (!et.IsValueType && et != typeof(string))
					for (int i = 0; i < b.Length; i++)
						b.SetValue(Remap(a.GetValue(i), map, serialized, depth + 1), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					l.Add(Remap(e, map, serialized, depth + 1));
				return l;
			}
			if (serialized && t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System") && !(v is Delegate))
			{
				object c = memberwiseClone.Invoke(v, null);
				RemapFields(c, t, map, depth + 1);
				return c;
			}
			return v;
		}
	}
}
