/*
 * Draws a 100-pixel radar whose centre sits 50 pixels in from the screen's lower-left corner,
 * marking othercar relative to mycar. Both are static transforms set outside this class. Update
 * maps othercar's position into mycar's local space and scales x and z by a tenth. OnGUI then
 * draws the disc, the dot and a sweep texture, only outside selection mode 0.
 */
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class GUIRadar : MonoBehaviour
{
	public static Transform mycar;

	public static Transform othercar;

	internal Vector3 relative;

	public Texture2D radartext;

	public Texture2D radarpoint;

	private int xradar;

	private int yradar;

	public Texture2D radarTriangle;

	public GUIRadar()
	{
		xradar = 50;
		yradar = checked(Screen.height - 50);
	}

	public virtual void Start()
	{
		xradar = 50;
		yradar = checked(Screen.height - 50);
	}

	public virtual void Update()
	{
		// Recomputed every frame from the camera, so the radar follows window resizes.
		yradar = checked((int)(Camera.main.pixelRect.height - 50));
		if (mycar && othercar)
		{
			relative = mycar.InverseTransformPoint(othercar.position);
			relative.x = relative.x / 10;
			relative.z = relative.z / 10;
		}
	}

	public virtual void OnGUI()
	{
		if (GUISettingss.selectionMode > 0 && mycar && othercar)
		{
			// Clamping to 50 keeps the dot on the 100-pixel disc; a car 800 units away scales to
			// 80 and is drawn at the rim.
			float distance = Mathf.Clamp(new Vector2(relative.x, relative.z).magnitude, 0, 50);
			float angle = Mathf.Atan2(relative.x, relative.z);
			float pointX = distance * Mathf.Sin(angle);
			// Forward is +z locally, so a car straight ahead gives angle 0 and is drawn above the
			// centre, since pointY is subtracted.
			float pointY = distance * Mathf.Cos(angle);
			GUI.DrawTexture(checked(new Rect(xradar - 50, yradar - 50, 100, 100)), radartext);
			GUI.DrawTexture(new Rect(xradar + pointX - 7, yradar - pointY - 7, 14, 14), radarpoint);
			Matrix4x4 matrix = GUI.matrix;
			float degree = Time.time * 100;
			// Spins the sweep 100 degrees per second around the radar centre.
			GUIUtility.RotateAroundPivot(degree, new Vector2(xradar, yradar));
			GUI.DrawTexture(checked(new Rect(xradar - 50, yradar - 50, 100, 100)), radarTriangle);
			// Restoring the saved matrix stops the rotation from leaking into later GUI drawing.
			GUI.matrix = matrix;
		}
	}

	public virtual void Main()
	{
	}
}
