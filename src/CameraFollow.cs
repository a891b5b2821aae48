using UnityEngine;

// The main camera of a game level follows the car it is given with SetTarget (sent by the spawn
// and by CarNetworkInit): it stays 10 behind and 4 above the car and looks at it.
[System.Serializable]
public class CameraFollow : MonoBehaviour {

	Transform target;

	public void SetTarget (Transform t) {
		target = t;
	}

	public void LateUpdate () {
		if (!target) return;
		transform.position = target.position - target.forward * 10 + Vector3.up * 4;
		transform.LookAt(target);
	}
}
