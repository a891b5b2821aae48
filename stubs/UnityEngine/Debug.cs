// Stand-in for the engine's Debug log (UnityEngine): messages print to Engine.Out.
namespace UnityEngine {

public static class Debug {
	public static void Log(object message) => Engine.Out.WriteLine(message?.ToString() ?? "Null");
	public static void LogError(object message) => Engine.Out.WriteLine("Error: " + (message?.ToString() ?? "Null"));
}
}
