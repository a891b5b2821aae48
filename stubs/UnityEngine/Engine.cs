// Stand-in for the engine's player loop (UnityEngine): the frame driver, script messages, coroutines, copies and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

public static class Engine {
	public static TextWriter Out = Console.Out;
	// Builds the named scene; called by Application.LoadLevel at the end of the frame that asked for it.
	public static Action<string> SceneLoader;
	public static bool QuitRequested;

	internal static readonly List<GameObject> objects = new List<GameObject>();
	internal static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
	internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
	internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();	// by name, for Network.Instantiate from a peer
	internal static string pendingLevel;
	static int building;
	static readonly HashSet<(Collider, Rigidbody)> inside = new HashSet<(Collider, Rigidbody)>();
	static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
	static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

	public static IReadOnlyList<GameObject> Objects => objects;

	// One frame of the player loop. With seconds, the clocks advance by exactly that much (tests, fast waits).
	public static void Frame() => Frame(-1);
	public static void Frame(float seconds) {
		if (pendingLevel != null) LoadPending();
		Time.Advance(seconds);
		Network.Poll();
		EachBehaviour(mb => {
			if (!mb.awoken) Wake(mb.go, false);
			if (mb.awoken && !mb.started) { mb.started = true; Call(mb, "Start"); }
		});
		for (int n = 0; Time.fixedTime + Time.fixedDeltaTime <= Time.time; n++) {
			if (n == 10) { Time.fixedTime = Time.time; break; }
			Time.fixedTime += Time.fixedDeltaTime;
			Time.inFixed = true;
			try { EachBehaviour(mb => { if (mb.started) Call(mb, "FixedUpdate"); }); } finally { Time.inFixed = false; }
		}
		EachBehaviour(mb => { if (mb.started) Call(mb, "Update"); });
		foreach (Coroutine c in coroutines.ToArray()) {
			if (c.done) continue;
			if (!c.owner || !c.owner.go.active) { c.done = true; continue; }
			if (c.steppedFrame == Time.frameCount || Waiting(c)) continue;
			Step(c);
		}
		coroutines.RemoveAll(c => c.done);
		EachBehaviour(mb => { if (mb.started) Call(mb, "LateUpdate"); });
		GUI.BeginFrame();
		EachBehaviour(mb => { if (mb.started) { GUI.BeginScript(); Call(mb, "OnGUI"); } });
		CheckTriggers();
		foreach (var p in pendingDestroy.ToArray())
			if (p.at <= Time.time) { pendingDestroy.Remove(p); DestroyNow(p.obj); }
		if (pendingLevel != null) LoadPending();
		Input.EndFrame();
	}

	// Runs the host's scene building; scripts added meanwhile get Awake only when it ends (after their fields are set).
	public static void Build(Action build) {
		building++;
		try { build(); } finally { building--; }
		if (building == 0) foreach (GameObject g in objects.ToArray()) Wake(g, false);
	}

	// Takes the object and its children out of the scene: a template for Instantiate that never runs.
	public static GameObject MakePrefab(GameObject go) {
		prefabs[go.name] = go;
		foreach (GameObject g in go.Tree()) { g.isPrefab = true; g.keep = true; objects.Remove(g); }
		return go;
	}

	// Sends the message to every active object (e.g. OnApplicationQuit).
	public static void SendToAll(string message) {
		foreach (GameObject g in objects.ToArray()) Send(g, message, null, false, SendMessageOptions.DontRequireReceiver);
	}

	public static void Reset() {
		foreach (GameObject g in objects.ToArray()) if (g && g.transform.parentT is null) DestroyNow(g);
		objects.Clear(); prefabs.Clear(); pendingDestroy.Clear(); coroutines.Clear(); inside.Clear();
		pendingLevel = null; building = 0; SceneLoader = null; QuitRequested = false;
		Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.Reset(); GUI.Reset(); Network.Reset();
	}

	static void LoadPending() {
		string name = pendingLevel;
		pendingLevel = null;
		foreach (GameObject g in objects.ToArray())
			if (g && !g.keep && (g.hideFlags & HideFlags.DontSave) == 0 && g.transform.parentT is null) DestroyNow(g);
		pendingDestroy.RemoveAll(p => !p.obj);
		Application.loadedLevelName = name;
		Time.levelLoadTime = Time.time;
		Build(() => SceneLoader?.Invoke(name));
	}

	static void EachBehaviour(Action<MonoBehaviour> act) {
		foreach (GameObject g in objects.ToArray()) {
			if (!g.active || g.destroyed) continue;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour mb && mb.isEnabled && !mb.destroyed && g.active) act(mb);
		}
	}

	// Awake (and OnEnable) for the object's scripts that have not had it; OnEnable again when it was just activated.
	internal static void Wake(GameObject g, bool activated) {
		if (building > 0 || g.isPrefab || !g.active || g.destroyed) return;
		foreach (Component c in g.components.ToArray()) {
			if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
			if (!mb.awoken) {
				mb.awoken = true;
				Call(mb, "Awake");
				if (mb.isEnabled && g.active) Call(mb, "OnEnable");
			} else if (activated && mb.isEnabled) Call(mb, "OnEnable");
		}
	}

	// ---- script methods by reflection ----
	static MethodInfo[] Methods(Type type, string name) {
		if (methods.TryGetValue((type, name), out MethodInfo[] r)) return r;
		List<MethodInfo> l = new List<MethodInfo>();
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) l.Add(m);
		return methods[(type, name)] = l.ToArray();
	}

	internal static object Invoke(MonoBehaviour mb, string name, object arg, bool hasArg, out bool found) {
		MethodInfo[] ms = Methods(mb.GetType(), name);
		found = ms.Length > 0;
		if (!found) return null;
		MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms[0];
		object[] args = null;
		if (m.GetParameters().Length == 1) {
			Type pt = m.GetParameters()[0].ParameterType;
			object a = arg;
			if (a == null) a = pt.IsValueType ? Activator.CreateInstance(pt) : null;
			else if (!pt.IsInstanceOfType(a)) {
				try { a = Convert.ChangeType(a, pt); } catch { LogError("Failed to call function " + name + " of class " + mb.GetType().Name + " with a " + arg.GetType().Name); return null; }
			}
			args = new[] { a };
		}
		try { return m.Invoke(mb, args); }
		catch (Exception e) { LogException(e); return null; }
	}

	// Calls the script's method; one returning IEnumerator becomes a coroutine. True when the script has the method.
	internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false) {
		object r = Invoke(mb, name, arg, hasArg, out bool found);
		if (r is IEnumerator e) StartCoroutine(mb, e, null);
		return found;
	}

	internal static bool Send(GameObject g, string name, object arg, bool hasArg, SendMessageOptions opt) {
		bool any = false;
		if (g && g.active && !g.isPrefab)
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Call(mb, name, arg, hasArg);
		if (!any && opt == SendMessageOptions.RequireReceiver) LogError("SendMessage " + name + " has no receiver!");
		return any;
	}

	internal static void LogError(string msg) => Debug.LogError(msg);
	internal static void LogException(Exception e) {
		while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
		string where = (e.StackTrace ?? "").Split('\n')[0].Trim();
		LogError(e.GetType().Name + ": " + e.Message + (where.Length > 0 ? "\n  " + where : ""));
	}

	// ---- coroutines ----
	internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name) {
		Coroutine c = new Coroutine { owner = mb, routine = routine, methodName = name };
		coroutines.Add(c);
		Step(c);
		return c;
	}

	static void Step(Coroutine c) {
		c.steppedFrame = Time.frameCount;
		bool more;
		try { more = c.routine.MoveNext(); } catch (Exception e) { LogException(e); more = false; }
		if (!more) { c.done = true; return; }
		object y = c.routine.Current;
		c.waitFor = y;
		if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
		else if (y is IEnumerator e) c.waitFor = StartCoroutine(c.owner, e, null);
	}

	static bool Waiting(Coroutine c) {
		if (c.waitFor is WaitForSeconds) return Time.time < c.waitUntil;
		return c.waitFor is YieldInstruction y && y.keepWaiting;
	}

	// ---- destruction ----
	internal static void DestroyNow(Object o) {
		if (!o) return;
		if (o is GameObject g) {
			foreach (Transform ch in g.transform.children.ToArray()) DestroyNow(ch.go);
			foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
			g.transform.SetParentRaw(null);
			g.transform.destroyed = true;
			g.destroyed = true;
			objects.Remove(g);
		} else if (o is Transform) LogError("Destroying the transform component is not allowed.");
		else if (o is Component c) { DestroyComponent(c); c.go.components.Remove(c); }
		else o.destroyed = true;
	}

	static void DestroyComponent(Component c) {
		if (c is MonoBehaviour mb && mb.awoken && !c.go.isPrefab) {
			if (mb.isEnabled && c.go.active) Call(mb, "OnDisable");
			Call(mb, "OnDestroy");
		}
		foreach (Coroutine co in coroutines) if (co.owner == (object)c) co.done = true;
		c.destroyed = true;
	}

	// ---- Instantiate: a deep copy of the object's tree, references inside the tree pointing to the copies ----
	internal static Object Clone(Object original, Vector3? pos, Quaternion? rot) {
		GameObject src = original as GameObject ?? ((Component)original).go;
		Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
		List<(Component, Component)> pairs = new List<(Component, Component)>();
		GameObject copy;
		building++;
		try {
			copy = CloneTree(src, null, map, pairs);
			foreach (var (s, d) in pairs) CopyFields(s, d, map);
		} finally { building--; }
		copy.name = src.name + "(Clone)";
		if (pos.HasValue) copy.transform.localPosition = pos.Value;
		if (rot.HasValue) copy.transform.localRotation = rot.Value;
		if (building == 0) foreach (GameObject g in copy.Tree()) Wake(g, false);
		return map[original];
	}

	static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs) {
		GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
		g.activeSelf_ = src.activeSelf_;
		Transform st = src.transform, dt = g.transform;
		map[src] = g; map[st] = dt;
		if (parent is null) { dt.localPosition = st.position; dt.localRotation = st.rotation; }
		else { dt.SetParentRaw(parent); dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; }
		dt.localScale = st.localScale;
		foreach (Component c in src.components) {
			if (c is Transform || c.destroyed) continue;
			Component d = (Component)Activator.CreateInstance(c.GetType(), true);
			d.go = g;
			g.components.Add(d);
			map[c] = d;
			pairs.Add((c, d));
		}
		foreach (Transform ch in st.children) CloneTree(ch.go, dt, map, pairs);
		return g;
	}

	static void CopyFields(Component s, Component d, Dictionary<Object, Object> map) {
		d.hideFlags = s.hideFlags;
		if (s is Behaviour sb) ((Behaviour)d).isEnabled = sb.isEnabled;
		for (Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
			bool engine = t.Assembly == typeof(Object).Assembly;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!engine && (f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
				f.SetValue(d, CopyValue(f.GetValue(s), map));
			}
		}
	}

	static object CopyValue(object v, Dictionary<Object, Object> map) {
		if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
		if (v is Array a) {
			Array n = (Array)a.Clone();
			if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
			return n;
		}
		if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
			IList n = (IList)Activator.CreateInstance(v.GetType());
			foreach (object e in l) n.Add(CopyValue(e, map));
			return n;
		}
		return v;
	}

	// ---- type lookup by name (AddComponent(string)) ----
	internal static Type FindType(string name) {
		if (types.TryGetValue(name, out Type t)) return t;
		foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
			Type[] all;
			try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
			foreach (Type x in all) if (x != null && (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x)) t = x;
			if (t != null) break;
		}
		return types[name] = t;
	}

	// ---- triggers: a rigidbody's position entering or leaving a trigger collider's world bounds ----
	static void CheckTriggers() {
		List<Collider> triggers = new List<Collider>();
		List<Rigidbody> bodies = new List<Rigidbody>();
		foreach (GameObject g in objects) {
			if (!g.active || g.destroyed) continue;
			foreach (Component c in g.components) {
				if (c is Collider col && col.isTrigger && col.enabled && !c.destroyed) triggers.Add(col);
				else if (c is Rigidbody rb && !c.destroyed) bodies.Add(rb);
			}
		}
		inside.RemoveWhere(p => !triggers.Contains(p.Item1) || !bodies.Contains(p.Item2));
		foreach (Rigidbody rb in bodies) {
			Collider own = rb.go.collider ?? (Collider)rb.go.GetComponentInChildren(typeof(Collider));
			if (!own) continue;
			Vector3 p = rb.transform.position;
			foreach (Collider tr in triggers) {
				if (tr.go == rb.go || !tr || !rb) continue;
				bool now = tr.bounds.Contains(p), was = inside.Contains((tr, rb));
				if (now == was) continue;
				string msg = now ? "OnTriggerEnter" : "OnTriggerExit";
				if (now) inside.Add((tr, rb)); else inside.Remove((tr, rb));
				Send(tr.go, msg, own, true, SendMessageOptions.DontRequireReceiver);
				if (own && tr) Send(rb.go, msg, tr, true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
}
