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
	internal static readonly List<Object> pendingDestroy = new List<Object>();
	internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
	internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();	// by name, for Network.Instantiate from a peer
	internal static string pendingLevel;
	static int building;
	static readonly HashSet<(BoxCollider, Rigidbody)> inside = new HashSet<(BoxCollider, Rigidbody)>();
	static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

	public static IReadOnlyList<GameObject> Objects => objects;

	// One frame of the player loop. With seconds, the clocks advance by exactly that much (tests, fast waits).
	public static void Frame() => Frame(-1);
	public static void Frame(float seconds) {
		if (pendingLevel != null) LoadPending();
		Time.Advance(seconds);
		Network.link.Poll();
		EachBehaviour(mb => {
			if (!mb.awoken) Wake(mb.go);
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
			if (c.steppedFrame == Time.frameCount || Time.time < c.waitUntil || c.routine.Current is Coroutine { done: false }) continue;
			Step(c);
		}
		coroutines.RemoveAll(c => c.done);
		EachBehaviour(mb => { if (mb.started) Call(mb, "LateUpdate"); });
		GUI.BeginFrame();
		EachBehaviour(mb => { if (mb.started) { GUI.BeginScript(); Call(mb, "OnGUI"); } });
		CheckTriggers();
		foreach (Object o in pendingDestroy.ToArray()) { pendingDestroy.Remove(o); DestroyNow(o); }
		if (pendingLevel != null) LoadPending();
		Input.EndFrame();
	}

	// Runs the host's scene building; scripts added meanwhile get Awake only when it ends (after their fields are set).
	internal static void Build(Action build) {
		building++;
		try { build(); } finally { building--; }
		if (building == 0) foreach (GameObject g in objects.ToArray()) Wake(g);
	}

	// Takes the object and its children out of the scene: a template for Instantiate that never runs.
	public static GameObject MakePrefab(GameObject go) {
		prefabs[go.name] = go;
		foreach (GameObject g in go.Tree()) { g.isPrefab = true; g.keep = true; objects.Remove(g); }
		return go;
	}

	// Sends the message (with its argument, when there is one) to every active object: OnApplicationQuit, the network's events.
	public static void SendToAll(string message, object arg = null) {
		foreach (GameObject g in objects.ToArray()) Send(g, message, arg, arg != null, SendMessageOptions.DontRequireReceiver);
	}

	public static void Reset() {
		foreach (GameObject g in objects.ToArray()) if (g && g.transform.parentT is null) DestroyNow(g);
		objects.Clear(); prefabs.Clear(); pendingDestroy.Clear(); coroutines.Clear(); inside.Clear();
		pendingLevel = null; building = 0; SceneLoader = null;
		Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.Reset(); GUI.Reset(); Network.Reset();
	}

	static void LoadPending() {
		string name = pendingLevel;
		pendingLevel = null;
		foreach (GameObject g in objects.ToArray())
			if (g && !g.keep && g.hideFlags == HideFlags.None && g.transform.parentT is null) DestroyNow(g);
		pendingDestroy.RemoveAll(o => !o);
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

	// Awake for the object's scripts that have not had it.
	internal static void Wake(GameObject g) {
		if (building > 0 || g.isPrefab || !g.active || g.destroyed) return;
		foreach (Component c in g.components.ToArray())
			if (c is MonoBehaviour mb && !mb.destroyed && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
	}

	// ---- script methods by reflection (the scripts derive from MonoBehaviour directly) ----
	static MethodInfo[] Methods(Type type, string name) {
		if (methods.TryGetValue((type, name), out MethodInfo[] r)) return r;
		return methods[(type, name)] = Array.FindAll(type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
			m => m.Name == name && m.GetParameters().Length <= 1);
	}

	// Calls the script's method (the one that takes the argument, when there is one); one returning
	// IEnumerator becomes a coroutine. True when the script has the method.
	internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false) {
		MethodInfo[] ms = Methods(mb.GetType(), name);
		if (ms.Length == 0) return false;
		MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms[0];
		object[] args = null;
		if (m.GetParameters().Length == 1) {
			Type pt = m.GetParameters()[0].ParameterType;
			object a = arg;
			if (a == null) a = pt.IsValueType ? Activator.CreateInstance(pt) : null;
			else if (!pt.IsInstanceOfType(a)) {
				try { a = Convert.ChangeType(a, pt); } catch { Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + " with a " + arg.GetType().Name); return true; }
			}
			args = new[] { a };
		}
		try { if (m.Invoke(mb, args) is IEnumerator e) StartCoroutine(mb, e); }
		catch (Exception e) { LogException(e); }
		return true;
	}

	internal static bool Send(GameObject g, string name, object arg, bool hasArg, SendMessageOptions opt) {
		bool any = false;
		if (g && g.active && !g.isPrefab)
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Call(mb, name, arg, hasArg);
		if (!any && opt == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		return any;
	}

	internal static void LogException(Exception e) {
		while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
		string where = (e.StackTrace ?? "").Split('\n')[0].Trim();
		Debug.LogError(e.GetType().Name + ": " + e.Message + (where.Length > 0 ? "\n  " + where : ""));
	}

	// ---- coroutines: the scripts yield null, a WaitForSeconds, a WWW (done already) or another coroutine ----
	internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine) {
		Coroutine c = new Coroutine { owner = mb, routine = routine };
		coroutines.Add(c);
		Step(c);
		return c;
	}

	static void Step(Coroutine c) {
		c.steppedFrame = Time.frameCount;
		bool more;
		try { more = c.routine.MoveNext(); } catch (Exception e) { LogException(e); more = false; }
		if (!more) c.done = true;
		else c.waitUntil = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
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
		} else if (o is Component c) { DestroyComponent(c); c.go.components.Remove(c); }
		else o.destroyed = true;
	}

	static void DestroyComponent(Component c) {
		// Only OnDisable is sent. Unity also sends OnDestroy to a destroyed script, which this
		// stub never does.
		if (c is MonoBehaviour mb && mb.awoken && !c.go.isPrefab && mb.isEnabled && c.go.active) Call(mb, "OnDisable");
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
		if (building == 0) foreach (GameObject g in copy.Tree()) Wake(g);
		return map[original];
	}

	static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs) {
		GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
		g.activeSelf_ = src.activeSelf_;
		Transform st = src.transform, dt = g.transform;
		map[src] = g; map[st] = dt;
		if (parent is null) { dt.localPosition = st.position; dt.localRotation = st.rotation; }
		else { dt.SetParentRaw(parent); dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; }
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
		if (s is Behaviour sb) ((Behaviour)d).isEnabled = sb.isEnabled;
		for (Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
			bool engine = t.Assembly == typeof(Object).Assembly;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				// A script's private fields are not copied even when marked SerializeField, unlike
				// Unity's Instantiate.
				if (!engine && !f.IsPublic) continue;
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
		return v;
	}

	// ---- triggers: a rigidbody's position entering a trigger box's world bounds (the trigger's scripts receive it) ----
	static void CheckTriggers() {
		List<BoxCollider> triggers = new List<BoxCollider>();
		List<Rigidbody> bodies = new List<Rigidbody>();
		foreach (GameObject g in objects) {
			if (!g.active || g.destroyed) continue;
			foreach (Component c in g.components) {
				if (c is BoxCollider box && box.isTrigger && !c.destroyed) triggers.Add(box);
				else if (c is Rigidbody rb && !c.destroyed) bodies.Add(rb);
			}
		}
		inside.RemoveWhere(p => !triggers.Contains(p.Item1) || !bodies.Contains(p.Item2));
		foreach (Rigidbody rb in bodies) {
			Collider own = (Collider)rb.go.GetComponent(typeof(Collider));
			if (!own) continue;
			Vector3 p = rb.transform.position;
			foreach (BoxCollider tr in triggers) {
				if (tr.go == rb.go || !tr || !rb) continue;
				// The body counts as a single point at its transform's position, while Unity tests
				// whether the colliders' volumes overlap.
				bool now = tr.bounds.Contains(p);
				if (now == inside.Contains((tr, rb))) continue;
				if (!now) { inside.Remove((tr, rb)); continue; }
				inside.Add((tr, rb));
				// This stub sends only OnTriggerEnter, and only to the trigger's object. Unity
				// also sends OnTriggerStay and OnTriggerExit, and notifies the rigidbody's object
				// too.
				Send(tr.go, "OnTriggerEnter", own, true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
}
