/*
 * Shows the car rigidbody's velocity magnitude as unformatted text each frame.
 */
using UnityEngine;

[System.Serializable]
public class SpeedScript : MonoBehaviour
{
	public GameObject car;
	
	private bool reached;
	
	void Update () {
		float speed = car.rigidbody.velocity.magnitude;
		guiText.text = speed + "";
		
	}	
}
