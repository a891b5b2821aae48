// Stand-in for the engine's script base class MonoBehaviour and its coroutines (UnityEngine).
using System;
using System.Collections;

namespace UnityEngine {

public class YieldInstruction {
	public virtual bool keepWaiting => false;
}
public class WaitForSeconds : YieldInstruction {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
public class WaitForFixedUpdate : YieldInstruction { }
public class WaitForEndOfFrame : YieldInstruction { }

public sealed class Coroutine : YieldInstruction {
	internal MonoBehaviour owner;
	internal IEnumerator routine;
	internal string methodName;
	internal object waitFor;
	internal float waitUntil;
	internal int steppedFrame = -1;
	internal bool done;
	public override bool keepWaiting => !done;
}

public class MonoBehaviour : Behaviour {
	internal bool awoken, started;
	public bool useGUILayout = true;

	public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
	public Coroutine StartCoroutine_Auto(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
	public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
	public Coroutine StartCoroutine(string methodName, object value) {
		object r = Engine.Invoke(this, methodName, value, value != null, out bool found);
		if (!found) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
		return r is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
	}
	public void StopCoroutine(string methodName) {
		foreach (Coroutine c in Engine.coroutines) if (c.owner == (object)this && c.methodName == methodName) c.done = true;
	}
	public void StopAllCoroutines() {
		foreach (Coroutine c in Engine.coroutines) if (c.owner == (object)this) c.done = true;
	}

	public static void print(object message) => Debug.Log(message);
}
}
