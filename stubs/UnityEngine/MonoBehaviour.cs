// Stand-in for the engine's script base class MonoBehaviour and its coroutines (UnityEngine).
using System.Collections;

namespace UnityEngine {

/// <summary>
/// Unlike Unity's WaitForSeconds, this class is not sealed and derives from no YieldInstruction.
/// </summary>
public class WaitForSeconds {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class Coroutine {
	internal MonoBehaviour owner;
	internal IEnumerator routine;
	internal float waitUntil;
	internal int steppedFrame = -1;
	internal bool done;
}

public class MonoBehaviour : Behaviour {
	internal bool awoken, started;

	public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
	public Coroutine StartCoroutine_Auto(IEnumerator routine) => Engine.StartCoroutine(this, routine);

	public static void print(object message) => Debug.Log(message);
}
}
