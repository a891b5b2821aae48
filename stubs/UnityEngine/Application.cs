// Stand-in for the engine's Application and Screen (UnityEngine): platform, paths, levels, URLs, resolution.
using System;
using System.IO;

namespace UnityEngine {

public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5 }

public static class Application {
	public static readonly RuntimePlatform platform = RuntimePlatform.OSXEditor;
	public static string loadedLevelName = "";

	public static string dataPath {
		get {
			string p = Environment.GetEnvironmentVariable("DATA_PATH");
			return string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), "Assets") : p;
		}
	}

	// The level is built at the end of the current frame, so the calling script finishes on the old scene first.
	public static void LoadLevel(string name) => Engine.pendingLevel = name;
	public static void OpenURL(string url) => Engine.Out.WriteLine("OpenURL: " + url);
	public static void ExternalCall(string functionName, params object[] args) =>
		Engine.Out.WriteLine("ExternalCall: " + functionName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a?.ToString() ?? "null")) + ")");

	internal static void Reset() { loadedLevelName = ""; }
}

public static class Screen {
	public static int width = 1024, height = 768;
	public static bool fullScreen = true;
	public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	internal static void Reset() { width = 1024; height = 768; fullScreen = true; }
}
}
