using UnityEngine;

[System.Serializable]
public class Car : MonoBehaviour {
	/// <summary>
	/// Number of waypoints of the course, and the one the car heads for next. On the counter
	/// course WPnumber counts down from waypoints.
	/// </summary>
	public static int waypoints;
	public static int WPnumber;

	/// <summary>
	/// A remote car is driven by its owner, so it takes no input here; this class reads no driving
	/// input, so there is nothing to switch off.
	/// </summary>
	public virtual void SetEnableUserInput (bool enableInput) {
	}
}
