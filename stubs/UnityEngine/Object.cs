// Stand-in for the engine's base Object (UnityEngine.Object): names, null/destroyed checks, Destroy, Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public enum HideFlags { None = 0, HideAndDontSave = 13 }

public class Object {
	internal string objName = "";
	internal bool destroyed;
	public HideFlags hideFlags;

	public virtual string name { get => objName; set => objName = value; }

	public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
	public static bool operator ==(Object a, Object b) {
		bool an = !a, bn = !b;
		if (an || bn) return an && bn;
		return ReferenceEquals(a, b);
	}
	public static bool operator !=(Object a, Object b) => !(a == b);
	public override bool Equals(object o) => ReferenceEquals(this, o) || o is null && !this;
	public override int GetHashCode() => base.GetHashCode();
	public override string ToString() => name + " (" + GetType().FullName + ")";

	// At the end of the frame.
	public static void Destroy(Object o) { if (o) Engine.pendingDestroy.Add(o); }
	public static void DestroyImmediate(Object o) => Engine.DestroyNow(o);
	// The scripts keep a whole object.
	public static void DontDestroyOnLoad(Object o) {
		foreach (GameObject g in ((GameObject)o).transform.root.gameObject.Tree()) g.keep = true;
	}

	public static Object[] FindObjectsOfType(Type t) {
		List<Object> r = new List<Object>();
		foreach (GameObject go in Engine.objects) {
			if (!go || !go.active) continue;
			if (t.IsInstanceOfType(go)) r.Add(go);
			foreach (Component c in go.components) if (c && t.IsInstanceOfType(c)) r.Add(c);
		}
		return r.ToArray();
	}

	// A copy of a texture, or of an object (or a component's object) with its children.
	public static Object Instantiate(Object original) => original is Texture2D t ? t.Copy() : Engine.Clone(original, null, null);
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
}
}
