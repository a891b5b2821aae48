// Stand-in for the engine's Component and Behaviour (UnityEngine): the parts attached to a GameObject.
using System;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject => go;
	public Transform transform => go?.transform;
	public override string name { get => go != null ? go.name : objName; set { if (go != null) go.name = value; else objName = value; } }
	public string tag { get => go.tag; set => go.tag = value; }

	public Component GetComponent(Type t) => go.GetComponent(t);
	public Component GetComponent(string t) => go.GetComponent(t);
	public T GetComponent<T>() where T : Component => go.GetComponent<T>();
	public Component[] GetComponents(Type t) => go.GetComponents(t);
	public Component GetComponentInChildren(Type t) => go.GetComponentInChildren(t);
	public Component[] GetComponentsInChildren(Type t) => go.GetComponentsInChildren(t);
	public Component[] GetComponentsInChildren(Type t, bool includeInactive) => go.GetComponentsInChildren(t, includeInactive);

	public void SendMessage(string m) => go.SendMessage(m);
	public void SendMessage(string m, object v) => go.SendMessage(m, v);
	public void SendMessage(string m, SendMessageOptions o) => go.SendMessage(m, o);
	public void SendMessage(string m, object v, SendMessageOptions o) => go.SendMessage(m, v, o);

	public Renderer renderer => go.renderer;
	public Rigidbody rigidbody => go.rigidbody;
	public Collider collider => go.collider;
	public Camera camera => go.camera;
	public AudioSource audio => go.audio;
	public GUIText guiText => go.guiText;
	public NetworkView networkView => go.networkView;
}

public class Behaviour : Component {
	internal bool isEnabled = true;
	public bool enabled {
		get => isEnabled;
		set {
			if (isEnabled == value) return;
			isEnabled = value;
			if (this is MonoBehaviour mb && go != null && go.active && mb.awoken && !go.isPrefab) Engine.Call(mb, value ? "OnEnable" : "OnDisable");
		}
	}
}
}
