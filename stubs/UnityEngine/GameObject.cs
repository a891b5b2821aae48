// Stand-in for the engine's GameObject (UnityEngine): components, activity, tags, lookup and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool activeSelf_ = true, keep, isPrefab;
	/// <summary>
	/// A plain field, so any string is accepted, whereas Unity's tag property throws when set to a
	/// tag that is not defined in the project.
	/// </summary>
	public string tag = "Untagged";
	public int layer;

	public GameObject(string name, params Type[] types) {
		objName = name;
		Transform t = new Transform();
		t.go = this;
		components.Add(t);
		Engine.objects.Add(this);
		foreach (Type ty in types) AddComponent(ty);
	}

	public Transform transform => (Transform)components[0];
	public GameObject gameObject => this;

	public bool active {
		get => activeSelf_;
		set {
			if (activeSelf_ == value) return;
			activeSelf_ = value;
			if (destroyed || isPrefab) return;
			if (value) Engine.Wake(this);
			else {
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour mb && mb.awoken && mb.enabled) Engine.Call(mb, "OnDisable");
				foreach (Coroutine co in Engine.coroutines) if (co.owner != null && co.owner.go == this) co.done = true;
			}
		}
	}
	public void SetActiveRecursively(bool value) { foreach (GameObject g in Tree()) g.active = value; }

	internal IEnumerable<GameObject> Tree() {
		yield return this;
		foreach (Transform c in transform.children.ToArray()) foreach (GameObject g in c.go.Tree()) yield return g;
	}

	public Component AddComponent(Type t) {
		Component c = (Component)Activator.CreateInstance(t, true);
		c.go = this;
		components.Add(c);
		if (c is MonoBehaviour) Engine.Wake(this);
		return c;
	}
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

	public Component GetComponent(Type t) {
		foreach (Component c in components) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
		return null;
	}
	// By the script's class name (the scripts derive from MonoBehaviour directly).
	public Component GetComponent(string typeName) => components.Find(c => !c.destroyed && c.GetType().Name == typeName);
	public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
	public Component[] GetComponents(Type t) => components.FindAll(c => t.IsInstanceOfType(c) && !c.destroyed).ToArray();
	public Component GetComponentInChildren(Type t) {
		foreach (GameObject g in Tree()) if (g.active) { Component c = g.GetComponent(t); if (c != null) return c; }
		return null;
	}

	public void SendMessage(string m) => Engine.Send(this, m, null, false, SendMessageOptions.RequireReceiver);
	public void SendMessage(string m, object v) => Engine.Send(this, m, v, true, SendMessageOptions.RequireReceiver);
	public void SendMessage(string m, SendMessageOptions o) => Engine.Send(this, m, null, false, o);

	public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
	public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));
	public Camera camera => (Camera)GetComponent(typeof(Camera));
	public AudioSource audio => (AudioSource)GetComponent(typeof(AudioSource));
	public GUIText guiText => (GUIText)GetComponent(typeof(GUIText));
	public NetworkView networkView => (NetworkView)GetComponent(typeof(NetworkView));

	// The first active object of that name (the scripts ask for names, not paths).
	public static GameObject Find(string name) => Engine.objects.Find(g => g && g.active && g.name == name);
	/// <summary>
	/// A tag that is not defined matches nothing here and gives an empty array, unlike Unity, which
	/// throws.
	/// </summary>
	public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.FindAll(g => g && g.active && g.tag == tag).ToArray();
}
}
