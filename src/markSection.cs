/*
 * Plain data for one mark section; lastIndex starts at -1.
 */
using UnityEngine;

[System.Serializable]
public class markSection{
	public Vector3 pos;
	public Vector3 normal;
	public Vector3 posl;
	public Vector3 posr;
	public float intensity;
	public int lastIndex = -1;
}
