using UnityEngine;
using System.Collections;

[System.Serializable]
public class InstructionsScroller : MonoBehaviour {
	public InstructionsScroller() {
		isnormal = true;
	}

	public virtual void OnMouseOver () {
		// isnormal keeps the hover texture from being reassigned every frame while over.
		if (isnormal) {
			renderer.material.SetTexture("_MainTex", overText);
			isnormal = false;
		}
	}

	public virtual void OnMouseUp () {
		// selectCar moves by addition and, as in CarSelector, jumps to the far end when it leaves
		// the cars; the cylinder turns one degree per step of the same amount.
		GUISettingss.selectCar+=addition;
		if (GUISettingss.selectCar<0) GUISettingss.selectCar = GUISettingss.Car.Length-1;
		if (GUISettingss.selectCar>GUISettingss.Car.Length-1) GUISettingss.selectCar = 0;
		StartCoroutine_Auto(RotateCylinder());
		// Restore the normal texture when the mouse is released
		renderer.material.SetTexture("_MainTex", normalText);
		isnormal = true;
	}

	public virtual void OnMouseEnter () {
		renderer.material.SetTexture("_MainTex", overText);
		isnormal = false;
	}

	public virtual void OnMouseExit () {
		renderer.material.SetTexture("_MainTex", normalText);
		isnormal = true;
	}

	public virtual void OnMouseDown () {
		renderer.material.SetTexture("_MainTex", clickText);
		isnormal = false;
	}

	public virtual IEnumerator RotateCylinder () {
		if (addition>0) {
			// 0.001 s is shorter than a frame, so each step takes about one frame: addition 5
			// turns 5 degrees over 5 frames.
			for (int i = 0; i < addition;i++) {
				cilinder.Rotate(0,1,0);
				yield return new WaitForSeconds(0.001f);
			}
		}
		else {
			// A negative addition turns the other way. Zero turns nothing.
			for (int i = 0; i > addition;i--) {
				cilinder.Rotate(0,-1,0);
				yield return new WaitForSeconds(0.001f);
			}
		}
	}
	public virtual void Main () {
	}

	public int addition;
	// The texture when the mouse in not over the object
	public Texture2D normalText;
	// The texture when the mouse is over the object
	public Texture2D overText;
	// The texture that is shown when the object is clicked
	public Texture2D clickText;
	private bool isnormal;
	// Object to rotate
	public Transform cilinder;
}
