// Stand-in for the engine's Time (UnityEngine): frame times following the real clock.
using System.Diagnostics;

namespace UnityEngine {

public static class Time {
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double skew, lastReal;
	static float frameTime, frameDelta;
	internal static float fixedTime, levelLoadTime;
	internal static bool inFixed;

	public static float time => frameTime;
	public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
	internal const float fixedDeltaTime = 0.02f;
	internal static int frameCount;
	public static float realtimeSinceStartup => (float)(clock.Elapsed.TotalSeconds + skew);
	public static float timeSinceLevelLoad => frameTime - levelLoadTime;

	// Starts a frame: real elapsed time, or exactly `seconds` when it is not negative.
	internal static void Advance(float seconds) {
		double now = clock.Elapsed.TotalSeconds + skew;
		if (seconds >= 0) { skew += lastReal + seconds - now; now = lastReal + seconds; }
		frameDelta = (float)(now - lastReal);
		lastReal = now;
		frameTime += frameDelta;
		frameCount++;
	}

	internal static void Reset() {
		skew = -clock.Elapsed.TotalSeconds;
		lastReal = 0; frameTime = frameDelta = fixedTime = levelLoadTime = 0;
		frameCount = 0; inFixed = false;
	}
}
}
