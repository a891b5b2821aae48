// Stand-in for the engine's physics (UnityEngine): rigidbodies and colliders hold values; rays never hit; triggers see bounds.
namespace UnityEngine {

public struct RaycastHit {
	public Vector3 point;
}

public static class Physics {
	// There is no physics world, so no ray hits anything.
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { hit = default; return false; }
}

public class Rigidbody : Component {
	public Vector3 velocity, angularVelocity;
}

public class Collider : Component {
	public bool isTrigger;
}

public class BoxCollider : Collider {
	public Vector3 size;
	// World bounds: the box's corners (around the object's origin) through the transform.
	public Bounds bounds {
		get {
			Bounds b = new Bounds(transform.position, Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(Vector3.Scale(size, new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f))));
			return b;
		}
	}
}

public class MeshCollider : Collider {
	public Mesh sharedMesh;
}
}
