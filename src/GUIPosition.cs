/*
 * Shows race progress in this object's GUIText each frame. In selection mode 0 it shows only the
 * checkpoint count, as current over GUITimer.lastCP + 1. In any other mode it also shows the
 * player's place, and sets UnderwaterEffects.passing when that place changes to "1St" after at
 * least one checkpoint. OnGUI draws the cone texture near the main camera's bottom-right corner.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GUIPosition : MonoBehaviour
{
	/// <summary>
	/// Starting at "1St" means holding first place from the start never sets passing; the place
	/// must change away and back.
	/// </summary>
	internal string prevposition = "1St";

	public Texture2D cone;

	public virtual void Update()
	{
		if (GUISettingss.selectionMode == 0)
		{
			guiText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("\nCheckpoints\n", CheckPointsControl.currentnumber), " / "), checked(GUITimer.lastCP + 1));
		}
		else
		{
			guiText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(CheckPointsControl.myposition, " Place"), "\n\n"), "Checkpoints\n"), CheckPointsControl.currentnumber), " / "), checked(GUITimer.lastCP + 1));
			if (CheckPointsControl.myposition != prevposition && CheckPointsControl.myposition == "1St" && CheckPointsControl.currentnumber > 0)
			{
				UnderwaterEffects.passing = true;
			}
			prevposition = CheckPointsControl.myposition;
		}
	}

	public virtual void OnGUI()
	{
		GUI.DrawTexture(new Rect(Camera.main.pixelRect.width - 20, Camera.main.pixelRect.height - 30, 16, 22), cone);
	}

	public virtual void Main()
	{
	}
}
