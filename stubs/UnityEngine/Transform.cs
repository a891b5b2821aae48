// Stand-in for the engine's Transform component (UnityEngine): hierarchy, position, rotation and scale.
// Nothing is scaled: every object keeps the scale 1.
using System.Collections.Generic;

namespace UnityEngine {

public sealed class Transform : Component {
	internal Transform parentT;
	internal readonly List<Transform> children = new List<Transform>();
	public Vector3 localPosition;
	public Quaternion localRotation = Quaternion.identity;

	public Transform parent {
		get => parentT;
		set {
			Vector3 p = position; Quaternion r = rotation;
			SetParentRaw(value);
			position = p; rotation = r;
		}
	}
	internal void SetParentRaw(Transform p) {
		parentT?.children.Remove(this);
		parentT = p;
		p?.children.Add(this);
	}
	public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
	// The child of that name (the scripts ask for children, not paths).
	public Transform Find(string name) => children.Find(c => c.name == name);

	public Vector3 position {
		get => parentT != null ? parentT.TransformPoint(localPosition) : localPosition;
		set => localPosition = parentT != null ? parentT.InverseTransformPoint(value) : value;
	}
	public Quaternion rotation {
		get => parentT != null ? parentT.rotation * localRotation : localRotation;
		set => localRotation = parentT != null ? Quaternion.Inverse(parentT.rotation) * value : value;
	}
	public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
	public Vector3 forward => rotation * Vector3.forward;

	public Vector3 TransformPoint(Vector3 p) {
		Vector3 l = localPosition + localRotation * p;
		return parentT != null ? parentT.TransformPoint(l) : l;
	}
	public Vector3 InverseTransformPoint(Vector3 p) {
		if (parentT != null) p = parentT.InverseTransformPoint(p);
		return Quaternion.Inverse(localRotation) * (p - localPosition);
	}

	// In the object's own axes, as the engine does by default.
	public void Translate(Vector3 d) => position += rotation * d;
	public void Rotate(Vector3 e) => localRotation = localRotation * Quaternion.Euler(e);
	public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
	public void LookAt(Transform target) => LookAt(target.position);
	public void LookAt(Vector3 point) { Vector3 d = point - position; if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d); }
}
}
