// Stand-in for the engine's Transform component (UnityEngine): hierarchy, position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public enum Space { World = 0, Self = 1 }

public sealed class Transform : Component, IEnumerable {
	internal Transform parentT;
	internal readonly List<Transform> children = new List<Transform>();
	public Vector3 localPosition;
	public Quaternion localRotation = Quaternion.identity;
	public Vector3 localScale = Vector3.one;

	public Transform parent {
		get => parentT;
		set {
			Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
			SetParentRaw(value);
			position = p; rotation = r;
			Vector3 ps = parentT != null ? parentT.lossyScale : Vector3.one;
			localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
		}
	}
	static float Div(float a, float b) => b == 0 ? a : a / b;
	internal void SetParentRaw(Transform p) {
		parentT?.children.Remove(this);
		parentT = p;
		if (p is null) return;
		p.children.Add(this);
		if (p.go.isPrefab && !go.isPrefab) Engine.MakePrefab(go);
	}
	public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
	public int childCount => children.Count;
	public Transform GetChild(int i) => children[i];
	public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	public Transform Find(string path) {
		Transform t = this;
		foreach (string part in path.Split('/')) {
			Transform next = null;
			foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
			if (next == null) return null;
			t = next;
		}
		return t;
	}

	public Vector3 position {
		get => parentT != null ? parentT.TransformPoint(localPosition) : localPosition;
		set => localPosition = parentT != null ? parentT.InverseTransformPoint(value) : value;
	}
	public Quaternion rotation {
		get => parentT != null ? parentT.rotation * localRotation : localRotation;
		set => localRotation = parentT != null ? Quaternion.Inverse(parentT.rotation) * value : value;
	}
	public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
	public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
	public Vector3 lossyScale => parentT != null ? Vector3.Scale(parentT.lossyScale, localScale) : localScale;
	public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
	public Vector3 right => rotation * Vector3.right;
	public Vector3 up => rotation * Vector3.up;

	public Vector3 TransformPoint(Vector3 p) {
		Vector3 l = localPosition + localRotation * Vector3.Scale(localScale, p);
		return parentT != null ? parentT.TransformPoint(l) : l;
	}
	public Vector3 InverseTransformPoint(Vector3 p) {
		if (parentT != null) p = parentT.InverseTransformPoint(p);
		Vector3 l = Quaternion.Inverse(localRotation) * (p - localPosition);
		return new Vector3(Div(l.x, localScale.x), Div(l.y, localScale.y), Div(l.z, localScale.z));
	}
	public Vector3 TransformDirection(Vector3 d) => rotation * d;

	public void Translate(Vector3 d) => Translate(d, Space.Self);
	public void Translate(Vector3 d, Space s) => position += s == Space.Self ? rotation * d : d;
	public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
	public void Translate(float x, float y, float z, Space s) => Translate(new Vector3(x, y, z), s);
	public void Rotate(Vector3 e) => Rotate(e, Space.Self);
	public void Rotate(Vector3 e, Space s) {
		Quaternion q = Quaternion.Euler(e);
		if (s == Space.Self) localRotation = localRotation * q;
		else rotation = q * rotation;
	}
	public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
	public void Rotate(float x, float y, float z, Space s) => Rotate(new Vector3(x, y, z), s);
	public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
	public void Rotate(Vector3 axis, float angle, Space s) {
		if (s == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
	}
	public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
	public void LookAt(Transform target, Vector3 up) => LookAt(target.position, up);
	public void LookAt(Vector3 point) => LookAt(point, Vector3.up);
	public void LookAt(Vector3 point, Vector3 up) { Vector3 d = point - position; if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, up); }
}
}
