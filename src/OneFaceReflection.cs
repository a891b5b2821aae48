/*
 * Renders the object's surroundings into a small cubemap that its shared material reads as
 * "_Cube". InitCubemap makes a hidden, disabled camera and a 32-pixel cube render texture, then
 * fills all six faces once. CubemapLoop then moves the camera to the object and renders one face
 * per frame, so a full refresh takes six frames. With faster rendering on, none of this is set up.
 */
using UnityEngine;
using System.Collections;

// Renders a small cubemap around the object, one face per frame, for its reflective material.
[System.Serializable]
public class OneFaceReflection : MonoBehaviour {

	private int cubemapSize = 32;
	private Camera cam;
	private RenderTexture rtex;
	public Material skyMaterial;
	private Skybox tbox;
	public static bool updatecm;

	public void Start () {
		if (!GUISettingss.noshadows) {
			InitCubemap();
			StartCoroutine(CubemapLoop());
		}
		updatecm = false;
	}

	public IEnumerator CubemapLoop () {
		while (true) {
			cam.transform.position = transform.position;
			yield return null;
			// The face masks 4, 2, 16, 8, 32 and 1 each select one face, so every face is drawn
			// once per cycle.
			cam.RenderToCubemap(rtex, 4);
			yield return null;
			cam.RenderToCubemap(rtex, 2);
			yield return null;
			cam.RenderToCubemap(rtex, 16);
			yield return null;
			cam.RenderToCubemap(rtex, 8);
			yield return null;
			cam.RenderToCubemap(rtex, 32);
			yield return null;
			cam.RenderToCubemap(rtex, 1);
			yield return null;
		}
	}

	public void InitCubemap () {
		if (!cam) {
			GameObject go = new GameObject("CubemapCamera", typeof(Camera));
			// HideAndDontSave keeps these objects out of the hierarchy and out of saved scenes,
			// which is why OnDisable destroys them itself.
			go.hideFlags = HideFlags.HideAndDontSave;
			go.transform.position = transform.position;
			go.transform.rotation = Quaternion.identity;
			cam = go.camera;
			cam.renderingPath = RenderingPath.VertexLit;
			cam.clearFlags = CameraClearFlags.Skybox;
			cam.farClipPlane = 100;
			cam.enabled = false;
		}
		if (!rtex) {
			rtex = new RenderTexture(cubemapSize, cubemapSize, 16);
			rtex.isPowerOfTwo = true;
			rtex.isCubemap = true;
			rtex.hideFlags = HideFlags.HideAndDontSave;
			// Setting the texture on sharedMaterial affects every renderer that uses this
			// material.
			renderer.sharedMaterial.SetTexture("_Cube", rtex);
		}
		cam.transform.position = transform.position;
		// Mask 63 covers all six faces, so the cubemap is complete before the per-frame loop
		// starts.
		cam.RenderToCubemap(rtex, 63);
	}

	public void OnDisable () {
		DestroyImmediate(tbox);
		if (cam) DestroyImmediate(cam.gameObject);
		DestroyImmediate(rtex);
	}
}
