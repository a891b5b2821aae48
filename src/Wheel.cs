using UnityEngine;

[System.Serializable]
public class Wheel : MonoBehaviour {
	/// <summary>
	/// Road mask of the level, shared by every wheel.
	/// </summary>
	public static Texture2D splatMap;
}
