// Stand-in for the engine's physics (UnityEngine): rigidbodies and colliders hold values; rays never hit; triggers see bounds.
namespace UnityEngine {

public struct RaycastHit {
	public Vector3 point, normal;
	public float distance;
	public Collider collider;
	public Transform transform => collider != null ? collider.transform : null;
}

public static class Physics {
	public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	// There is no physics world, so no ray hits anything.
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { hit = default; return false; }
}

public class Rigidbody : Component {
	public Vector3 velocity, angularVelocity, centerOfMass;
	public bool isKinematic, useGravity = true;
	public float mass = 1, drag;
	public void AddForce(Vector3 f) { }
	public void MovePosition(Vector3 p) => transform.position = p;
}

public class Collider : Component {
	public bool enabled = true, isTrigger;
	// World bounds: here the object's unit box scaled by its transform; the shaped colliders override it.
	public virtual Bounds bounds => Box(Vector3.zero, Vector3.one);
	internal Bounds Box(Vector3 center, Vector3 size) {
		Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
		for (int i = 0; i < 8; i++)
			b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f))));
		return b;
	}
}

public class BoxCollider : Collider {
	public Vector3 center, size = Vector3.one;
	public override Bounds bounds => Box(center, size);
}

public class SphereCollider : Collider {
	public Vector3 center;
	public float radius = 0.5f;
	public override Bounds bounds {
		get {
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * r));
		}
	}
}

public class MeshCollider : Collider {
	public Mesh sharedMesh;
	public bool convex;
}
}
