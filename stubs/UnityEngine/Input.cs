// Stand-in for the engine's Input (UnityEngine): key, mouse and typed-text state set by the host.
using System.Collections.Generic;

namespace UnityEngine {

public enum KeyCode {
	None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
	Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
	A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
	F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
	RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
	RightCommand = 309, LeftCommand = 310,
	Mouse0 = 323, Mouse1, Mouse2
}

public static class Input {
	static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>(), tapped = new HashSet<string>();
	static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3], mouseTapped = new bool[3];
	static Vector3 mousePos, lastMousePos;

	public static Vector3 mousePosition => mousePos;
	// Where the host clicked this frame, in GUI coordinates (y from the top); null when there was no click.
	public static Vector2? clickGui;
	// Text typed this frame (for GUI text fields).
	public static string typedText = "";
	public static string inputString => typedText;
	// Keys that went down this frame (for Event.current).
	public static IEnumerable<string> keysDownThisFrame => down;

	// ---- host side ----
	public static void SetKey(string name, bool isDown) {
		name = name.ToLowerInvariant();
		if (isDown && held.Add(name)) down.Add(name);
		else if (!isDown && held.Remove(name)) up.Add(name);
	}
	// A key pressed this frame and released at its end.
	public static void PressKey(string name) { SetKey(name, true); tapped.Add(name.ToLowerInvariant()); }
	public static void SetMouse(float guiX, float guiY) => mousePos = new Vector3(guiX, Screen.height - guiY, 0);
	public static void SetMouseButton(int button, bool isDown) {
		if (isDown && !mouseHeld[button]) mouseDown[button] = true;
		if (!isDown && mouseHeld[button]) mouseUp[button] = true;
		mouseHeld[button] = isDown;
	}
	public static void Click(float guiX, float guiY) {
		SetMouse(guiX, guiY);
		mouseDown[0] = mouseUp[0] = mouseHeld[0] = mouseTapped[0] = true;
		clickGui = new Vector2(guiX, guiY);
	}
	public static void Type(string text) => typedText += text;
	public static void EndFrame() {
		down.Clear(); up.Clear();
		foreach (string k in tapped) if (held.Remove(k)) up.Add(k);
		tapped.Clear();
		for (int i = 0; i < 3; i++) {
			mouseDown[i] = mouseUp[i] = false;
			if (mouseTapped[i]) mouseHeld[i] = mouseTapped[i] = false;
		}
		clickGui = null;
		typedText = "";
		lastMousePos = mousePos;
	}
	internal static void Reset() {
		held.Clear(); down.Clear(); up.Clear(); tapped.Clear();
		for (int i = 0; i < 3; i++) mouseHeld[i] = mouseDown[i] = mouseUp[i] = mouseTapped[i] = false;
		mousePos = lastMousePos = Vector3.zero; clickGui = null; typedText = "";
	}

	// ---- script side ----
	public static bool GetKey(string name) => held.Contains(name.ToLowerInvariant());
	public static bool GetKeyDown(string name) => down.Contains(name.ToLowerInvariant());
	public static bool GetKeyUp(string name) => up.Contains(name.ToLowerInvariant());
	public static bool GetKey(KeyCode k) => k >= KeyCode.Mouse0 ? GetMouseButton(k - KeyCode.Mouse0) : GetKey(KeyName(k));
	public static bool GetKeyDown(KeyCode k) => k >= KeyCode.Mouse0 ? GetMouseButtonDown(k - KeyCode.Mouse0) : GetKeyDown(KeyName(k));
	public static bool GetKeyUp(KeyCode k) => k >= KeyCode.Mouse0 ? GetMouseButtonUp(k - KeyCode.Mouse0) : GetKeyUp(KeyName(k));
	public static bool GetMouseButton(int b) => mouseHeld[b];
	public static bool GetMouseButtonDown(int b) => mouseDown[b];
	public static bool GetMouseButtonUp(int b) => mouseUp[b];

	public static float GetAxis(string axis) {
		switch (axis) {
			case "Horizontal": return (GetKey("right") ? 1 : 0) - (GetKey("left") ? 1 : 0);
			case "Vertical": return (GetKey("up") ? 1 : 0) - (GetKey("down") ? 1 : 0);
			case "Mouse X": return (mousePos.x - lastMousePos.x) * 0.1f;
			case "Mouse Y": return (mousePos.y - lastMousePos.y) * 0.1f;
			default: return 0;
		}
	}

	static readonly Dictionary<KeyCode, string> names = new Dictionary<KeyCode, string> {
		{ KeyCode.Backspace, "backspace" }, { KeyCode.Tab, "tab" }, { KeyCode.Return, "return" }, { KeyCode.Escape, "escape" },
		{ KeyCode.Space, "space" }, { KeyCode.Delete, "delete" }, { KeyCode.KeypadEnter, "enter" },
		{ KeyCode.UpArrow, "up" }, { KeyCode.DownArrow, "down" }, { KeyCode.RightArrow, "right" }, { KeyCode.LeftArrow, "left" },
		{ KeyCode.RightShift, "right shift" }, { KeyCode.LeftShift, "left shift" }, { KeyCode.RightControl, "right ctrl" },
		{ KeyCode.LeftControl, "left ctrl" }, { KeyCode.RightAlt, "right alt" }, { KeyCode.LeftAlt, "left alt" },
		{ KeyCode.RightCommand, "right cmd" }, { KeyCode.LeftCommand, "left cmd" },
	};
	// The engine's name of a key ("return", "left cmd", "a", "1", "f1").
	public static string KeyName(KeyCode k) {
		if (names.TryGetValue(k, out string n)) return n;
		if (k >= KeyCode.A && k <= KeyCode.Z) return ((char)k).ToString();
		if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return ((char)k).ToString();
		if (k >= KeyCode.F1 && k <= KeyCode.F12) return "f" + (k - KeyCode.F1 + 1);
		return k.ToString().ToLowerInvariant();
	}
	public static KeyCode KeyCodeOf(string name) {
		name = name.ToLowerInvariant();
		foreach (var kv in names) if (kv.Value == name) return kv.Key;
		if (name.Length == 1 && (char.IsLetterOrDigit(name[0]))) return (KeyCode)name[0];
		if (name.Length > 1 && name[0] == 'f' && int.TryParse(name.Substring(1), out int f) && f >= 1 && f <= 12) return KeyCode.F1 + f - 1;
		return KeyCode.None;
	}
}
}
