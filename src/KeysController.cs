/*
 * Makes a 3D button react to the mouse. While the pointer is over it, its own material and the
 * border renderer switch to the "over" textures and the TextMesh shows description. On exit both
 * return to the normal textures and the text returns to genericDesc. OnBecameVisible reapplies the
 * normal textures whenever the object comes into view.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class KeysController : MonoBehaviour
{
	public Texture2D normalText;

	public Texture2D overText;

	public Texture2D normalTextBorder;

	public Texture2D overTextBorder;

	public Renderer borderButton;

	public TextMesh textMesh;

	public string description;

	public string genericDesc;

	public KeysController()
	{
	}

	public virtual void OnBecameVisible()
	{
		renderer.material.SetTexture("_MainTex", normalText);
		borderButton.material.SetTexture("_MainTex", normalTextBorder);
	}

	public virtual void OnMouseEnter()
	{
		renderer.material.SetTexture("_MainTex", overText);
		borderButton.material.SetTexture("_MainTex", overTextBorder);
		textMesh.text = description;
	}

	public virtual void OnMouseExit()
	{
		renderer.material.SetTexture("_MainTex", normalText);
		borderButton.material.SetTexture("_MainTex", normalTextBorder);
		textMesh.text = genericDesc;
	}

	public virtual void Main()
	{
	}
}
