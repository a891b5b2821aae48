using UnityEngine;

[System.Serializable]
public class ModeSelector : MonoBehaviour {
    public int myNumber;
    // The texture when the mouse in not over the object
    public Texture2D normalText;
    // The texture when the mouse is over the object
    public Texture2D overText;
    // The texture that is shown when the object is clicked
    public Texture2D clickText;
    // The texture that is shown when this object is active
    public Texture2D activeText;
    private bool isnormal;
    private bool isover;
	
    public ModeSelector() {
        this.isnormal = true;
    }

    public virtual void OnMouseOver()
    {
        // While GUISettingss.disabled is set, hover and clicks are ignored, but OnMouseExit still
        // restores the normal texture.
        if (isnormal && !GUISettingss.disabled)
        {
            renderer.material.SetTexture("_MainTex", overText);
            isnormal = false;
            isover = true;
        }
    }

    public virtual void OnMouseUp () {
        if (!GUISettingss.disabled)
        {
            // The clicked button's myNumber becomes the selected mode for every selector.
            GUISettingss.selectionMode = myNumber;
            // Restore the normal texture when the mouse is released
            renderer.material.SetTexture("_MainTex", normalText);
            isnormal = true;
        }
	}

    public virtual void OnMouseEnter()
    {
        if (!GUISettingss.disabled)
        {
            renderer.material.SetTexture("_MainTex", overText);
            isnormal = false;
            isover = true;
        }
	}

    public virtual void OnMouseExit()
    {
        renderer.material.SetTexture("_MainTex", normalText);
        isnormal = true;
        isover = false;
	}

    public virtual void OnMouseDown()
    {
        if (!GUISettingss.disabled)
        {
            renderer.material.SetTexture("_MainTex", clickText);
            isnormal = false;
        }
    }

	// Update is called once per frame
    public virtual void Update()
    {
        // After a click or exit, isnormal is true again, so the selected button switches to
        // activeText on the next frame.
        if (GUISettingss.selectionMode == myNumber && isnormal)
        {
            renderer.material.SetTexture("_MainTex", activeText);
            isnormal = false;
        }
        // Unselected buttons revert to normal unless hovered, so the hover texture isn't
        // overwritten.
        if (GUISettingss.selectionMode != myNumber && !isover)
        {
            renderer.material.SetTexture("_MainTex", normalText);
            isnormal = true;
        }
	}
	
    public virtual void Main () {
	}
}
