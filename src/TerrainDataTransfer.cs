/*
 * Receives a string through a network RPC and writes it to the debug log.
 */
using UnityEngine;

[System.Serializable]
public class TerrainDataTransfer : MonoBehaviour {

	[RPC]
	public void ApplyTerrainInfo (string str) {
		Debug.Log(str);
	}
}
