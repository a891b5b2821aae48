// Stand-in for the engine's Component and Behaviour (UnityEngine): the parts attached to a GameObject.
using System;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject => go;
	public Transform transform => go.transform;
	public override string name { get => go.name; set => go.name = value; }

	public Component GetComponent(Type t) => go.GetComponent(t);
	public Component GetComponent(string t) => go.GetComponent(t);
	public T GetComponent<T>() where T : Component => go.GetComponent<T>();
	public Component GetComponentInChildren(Type t) => go.GetComponentInChildren(t);

	public void SendMessage(string m, object v) => go.SendMessage(m, v);

	public Renderer renderer => go.renderer;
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
			// Enabling sends no OnEnable in this stub, unlike Unity, which does.
			if (!value && this is MonoBehaviour mb && go.active && mb.awoken && !go.isPrefab) Engine.Call(mb, "OnDisable");
		}
	}
}
}
