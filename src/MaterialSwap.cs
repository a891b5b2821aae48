/*
 * Switches the tint of smokeMaterial among three inspector colors. Each Set method writes the
 * color only if it is not already current, records the current color in three bools, and clears
 * its static change flag. Start clears the state and copies the inspector colors into statics.
 */
using UnityEngine;

[System.Serializable]
public class MaterialSwap : MonoBehaviour {
    static MaterialSwap() {
    }

    public virtual void Start () {
		iswhite = false;
		isbrown = false;
		isdarkbrown = false;
		
		changetowhite = false;
		changetobrown = false;
		changetodarkbrown = false;
		
		// Static copies let other scripts read the colors without a reference to this component.
		browncolor = brownc;
		whitecolor = whitec;
		darkbrowncolor = darkbrownc;
	}
	
    public virtual void Update () {
	}
	
    // This sets the smoke defined as white
    public virtual void SetWhite () {
		if (!iswhite) {
			// The shader's _TintColor property carries the smoke color.
			smokeMaterial.SetColor("_TintColor", whitec);
			iswhite = true;
			isbrown = false;
			isdarkbrown = false;
		}
		// The request flag is cleared whether or not the color changed.
		changetowhite = false;
	}
	
    // This sets the smoke defined as brown
	public virtual void SetBrown () {
		if (!isbrown) {
			smokeMaterial.SetColor("_TintColor", brownc);
			iswhite = false;
			isbrown = true;
			isdarkbrown = false;
		}
		changetobrown = false;
	}
	
    // This sets the smoke defined as dark brown
	public virtual void SetDarkBrown () {
		if (!isdarkbrown) {
			smokeMaterial.SetColor("_TintColor", darkbrownc);
			iswhite = false;
			isbrown = false;
			isdarkbrown = true;
		}
		changetodarkbrown = false;
	}
	public virtual void Main () {
	}

	public Material smokeMaterial;
	public Color brownc;
	public Color whitec;
	public Color darkbrownc;

	public static Color browncolor;
	public static Color whitecolor;
	public static Color darkbrowncolor;
	public static bool changetowhite;
	public static bool changetobrown;
	public static bool changetodarkbrown;
	/// <summary>
	/// At most one of these three is true at a time.
	/// </summary>
	private bool iswhite;
	private bool isbrown;
	private bool isdarkbrown;
}
