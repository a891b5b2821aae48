using UnityEngine;

[System.Serializable]
public class UnderwaterEffects : MonoBehaviour {
	/// <summary>
	/// Height of the sea. The road never lies below 22.
	/// </summary>
	public static float waterLevel = 20;
	/// <summary>
	/// Raised when the player takes the lead.
	/// </summary>
	public static bool passing;
}
