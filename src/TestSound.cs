/*
 * Holding space raises the pitch and lowers the volume slightly.
 */
using UnityEngine;

[System.Serializable]
public class TestSound : MonoBehaviour
{
	public float freqdiv=80;
	void Update () {
		float freq;
		if(Input.GetKey("space")){
			freq = 93;
		}else{
			freq = 1;
		}
		// With freqdiv 80, holding space gives test ≈ 1.36 and volume ≈ 0.75.
		float test = 0.2f + Mathf.Abs(freq/freqdiv);
		audio.volume = 0.8f * (1 - (test*0.05f));
		audio.pitch = test;
	}
}
