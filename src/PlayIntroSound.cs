using UnityEngine;

/// <summary>
/// The game's version strings. mayorversion is the major part of gameversion; the published ones
/// are those of the newest release, the same as this one.
/// </summary>
[System.Serializable]
public class PlayIntroSound : MonoBehaviour {
	public static string gameversion = "1.0.0";
	public static string mayorversion = "1";
	public static string publishedversion = "1.0.0";
	public static string publmayorversion = "1";
	public static string previousversion = "0.9.0";

	/// <summary>
	/// The key code that the unlock form saved.
	/// </summary>
	public static string thecode {
		get { return PlayerPrefs.GetString("KeyCode", string.Empty); }
	}
}
