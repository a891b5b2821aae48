// Stand-in for the engine's Input (UnityEngine): key, mouse and typed-text state set by the host.
using System.Collections.Generic;

namespace UnityEngine {

public enum KeyCode { None = 0, Return = 13, KeypadEnter = 271 }

public static class Input {
	static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>(), tapped = new HashSet<string>();
	static Vector3 mousePos, lastMousePos;

	public static Vector3 mousePosition => mousePos;
	// Where the host clicked this frame, in GUI coordinates (y from the top); null when there was no click.
	internal static Vector2? clickGui;
	// Text typed this frame (for GUI text fields).
	internal static string typedText = "";
	// Keys that went down this frame (for Event.current).
	internal static IEnumerable<string> keysDownThisFrame => down;
	// Keys that went up this frame (a pressed key goes up in the frame after).
	internal static IEnumerable<string> keysUpThisFrame => up;

	// ---- host side ----
	public static void SetKey(string name, bool isDown) {
		name = name.ToLowerInvariant();
		if (isDown && held.Add(name)) down.Add(name);
		else if (!isDown && held.Remove(name)) up.Add(name);
	}
	// A key pressed this frame and released at its end.
	public static void PressKey(string name) { SetKey(name, true); tapped.Add(name.ToLowerInvariant()); }
	// A click of the left button, pressed and released within the next frame.
	public static void Click(float guiX, float guiY) {
		mousePos = new Vector3(guiX, Screen.height - guiY, 0);
		clickGui = new Vector2(guiX, guiY);
	}
	public static void Type(string text) => typedText += text;
	internal static void EndFrame() {
		down.Clear();
		up.Clear();
		foreach (string k in tapped) if (held.Remove(k)) up.Add(k);
		tapped.Clear();
		clickGui = null;
		typedText = "";
		lastMousePos = mousePos;
	}
	internal static void Reset() {
		held.Clear(); down.Clear(); up.Clear(); tapped.Clear();
		mousePos = lastMousePos = Vector3.zero; clickGui = null; typedText = "";
	}

	// ---- script side ----
	public static bool GetKey(string name) => held.Contains(name.ToLowerInvariant());
	public static bool GetKeyDown(string name) => down.Contains(name.ToLowerInvariant());
	// Only the host's click presses a button (the left one, 0), for the frame it lands in.
	public static bool GetMouseButton(int b) => b == 0 && clickGui.HasValue;
	public static bool GetMouseButtonUp(int b) => b == 0 && clickGui.HasValue;

	// Only "Mouse X" and "Mouse Y" are asked: how far the host's click moved the mouse.
	public static float GetAxis(string axis) => (axis == "Mouse X" ? mousePos.x - lastMousePos.x : mousePos.y - lastMousePos.y) * 0.1f;
}
}
