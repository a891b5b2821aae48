using UnityEngine;

/// <summary>
/// A checkpoint counts for a car only when it is the one the car must pass next: on the course
/// its mynumber equals the car's count so far, on the counter course the course's last number
/// minus that count.
/// </summary>
[System.Serializable]
public class CheckPointsControl : MonoBehaviour {
	public int mynumber;
	public static int currentnumber;
	public static int opponentnumber;
	/// <summary>
	/// "1St" while the player is ahead of the rival, "2Nd" while behind; on a level count the
	/// one who got there first keeps the lead (a race starts level, in the lead).
	/// </summary>
	public static string myposition = "1St";

	/// <summary>
	/// A new race starts level.
	/// </summary>
	public virtual void Start () {
		myposition = "1St";
	}

	public virtual void OnTriggerEnter (Collider other) {
		string carname = other.transform.root.name;
		if (carname == "Car" && mynumber == NextNumber(currentnumber)) {
			currentnumber += 1;
		}
		if ((carname == "CarAI" || carname == "CarRemote") && mynumber == NextNumber(opponentnumber)) {
			opponentnumber += 1;
		}
		if (currentnumber != opponentnumber) myposition = currentnumber > opponentnumber ? "1St" : "2Nd";
	}

	int NextNumber (int count) {
		return GUISettingss.countercourse ? GUITimer.lastCP - count : count;
	}
}
