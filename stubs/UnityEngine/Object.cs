// Stand-in for the engine's base Object (UnityEngine.Object): names, null/destroyed checks, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

public class Object {
	static int nextId;
	internal string objName = "";
	internal bool destroyed;
	readonly int id = ++nextId;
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
	public override int GetHashCode() => id;
	public override string ToString() => name + " (" + GetType().FullName + ")";

	public static void Destroy(Object o) => Destroy(o, 0f);
	public static void Destroy(Object o, float t) { if (o) Engine.pendingDestroy.Add((o, Time.time + t)); }
	public static void DestroyImmediate(Object o) => Engine.DestroyNow(o);
	public static void DestroyImmediate(Object o, bool allowAssets) => Engine.DestroyNow(o);
	public static void DontDestroyOnLoad(Object o) {
		GameObject go = o as GameObject ?? (o as Component)?.gameObject;
		if (go is null) return;
		foreach (GameObject g in go.transform.root.gameObject.Tree()) g.keep = true;
	}

	public static Object FindObjectOfType(Type t) { Object[] a = FindObjectsOfType(t); return a.Length > 0 ? a[0] : null; }
	public static Object[] FindObjectsOfType(Type t) {
		List<Object> r = new List<Object>();
		foreach (GameObject go in Engine.objects) {
			if (!go || !go.active) continue;
			if (t.IsInstanceOfType(go)) r.Add(go);
			foreach (Component c in go.components) if (c && t.IsInstanceOfType(c)) r.Add(c);
		}
		return r.ToArray();
	}

	public static Object Instantiate(Object original) {
		if (original is GameObject || original is Component) return Engine.Clone(original, null, null);
		Object c = original is Texture2D t ? t.Copy() : (Object)original.MemberwiseClone();
		c.objName = original.name + "(Clone)";
		return c;
	}
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		if (original is GameObject || original is Component) return Engine.Clone(original, position, rotation);
		return Instantiate(original);
	}
	public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute { }
}
