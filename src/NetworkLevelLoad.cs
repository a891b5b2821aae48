using UnityEngine;
using System.Collections;

// Sits beside GUIQuabetix on the connection object ("ConnectionGUI", with its NetworkView): keeps the
// object across levels, loads the level that the LoadLevel RPC names on each peer and marks the connection.
[System.Serializable]
public class NetworkLevelLoad : MonoBehaviour {

	public void Awake () {
		// Returning to Settings builds a new connection object, so an older one kept from a race goes.
		foreach (NetworkLevelLoad other in FindObjectsOfType(typeof(NetworkLevelLoad)))
			if (other != this) Destroy(other.gameObject);
		DontDestroyOnLoad(gameObject);
	}

	[RPC]
	public IEnumerator LoadLevel (string level, int levelPrefix) {
		// Messages from the other peer wait until the new level's objects exist.
		Network.isMessageQueueRunning = false;
		Network.SetLevelPrefix(levelPrefix);
		Application.LoadLevel(level);
		yield return null;
		Network.isMessageQueueRunning = true;
		foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
			go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
	}

	// The client is connected to the host, and the host has its player.
	public void OnConnectedToServer () {
		GUIQuabetix.connectedtoserver = true;
	}

	public void OnPlayerConnected (NetworkPlayer player) {
		GUIQuabetix.connectedtoserver = true;
	}
}
