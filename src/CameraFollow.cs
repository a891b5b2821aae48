using UnityEngine;

// The main camera of a game level follows the car it is given with SetTarget (sent by the spawn
// and by CarNetworkInit): it stays behind and above the car and looks at it.
[System.Serializable]
public class CameraFollow : MonoBehaviour {

	public Transform target;
	public float distance = 10;
	public float height = 4;

	public void SetTarget (Transform t) {
		target = t;
	}

	public void LateUpdate () {
		if (!target) return;
		transform.position = target.position - target.forward * distance + Vector3.up * height;
		transform.LookAt(target);
	}
}
